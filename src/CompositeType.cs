/*
 * Carries a bool and a string as WCF data-contract members, each exposed through a property that
 * reads and writes its backing field.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Activation;

namespace wcfhumanity
{
    [DataContract]
    public class CompositeType
    {
        /// <summary>
        /// The field initializers give a constructed instance true and "Hello ".
        /// </summary>
        bool boolValue = true;
        string stringValue = "Hello ";

        [DataMember]
        public bool BoolValue
        {
            get { return boolValue; }
            set { boolValue = value; }
        }

        [DataMember]
        public string StringValue
        {
            get { return stringValue; }
            set { stringValue = value; }
        }
    }
}
