/*
 * Describes a service record for WCF data-contract serialization: two names, a status and a
 * creation time, each held as a string in a backing field behind a read/write property.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace wcfhumanity
{
    [DataContract]
    public class Service
    {
        string vServiceName;
        string vServiceNameGuj;
        string vStatus;
        string vCreateDateTime;


        [DataMember]
        public string ServiceName
        {
            get { return vServiceName; }
            set { vServiceName = value; }
        }

        [DataMember]
        public string ServiceNameGuj
        {
            get { return vServiceNameGuj; }
            set { vServiceNameGuj = value; }
        }

        [DataMember]
        public string Status
        {
            get { return vStatus; }
            set { vStatus = value; }
        }

        /// <summary>
        /// The creation time is carried as plain text, so no date parsing or formatting happens
        /// here.
        /// </summary>
        [DataMember]
        public string CreateDateTime
        {
            get { return vCreateDateTime; }
            set { vCreateDateTime = value; }
        }
    }
}
