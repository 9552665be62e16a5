-- Schema and stored procedures of the service, for MariaDB (in place of SQL Server).
-- Procedures called with named parameters declare the names the code sends; those called with
-- values by position take p_ names. Columns are qualified wherever a parameter has their name.

CREATE TABLE Service (
  ServiceId BIGINT AUTO_INCREMENT PRIMARY KEY,
  ServiceName VARCHAR(200) NOT NULL,
  ServiceNameGuj VARCHAR(200) NOT NULL,
  ServiceIcon VARCHAR(200) NOT NULL DEFAULT '',
  BannerDetails TEXT,
  Status BOOLEAN NOT NULL DEFAULT 1,
  CreateDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE Registration (
  RegistartionId BIGINT AUTO_INCREMENT PRIMARY KEY,
  OrgName VARCHAR(200) NOT NULL DEFAULT '',
  OrgAddress1 VARCHAR(300) NOT NULL DEFAULT '',
  OrgAddress2 VARCHAR(300) NOT NULL DEFAULT '',
  OrgEstDate VARCHAR(50) NOT NULL DEFAULT '',
  ContactPersonName VARCHAR(200) NOT NULL DEFAULT '',
  Address1 VARCHAR(300) NOT NULL DEFAULT '',
  Address2 VARCHAR(300) NOT NULL DEFAULT '',
  State VARCHAR(100) NOT NULL DEFAULT '',
  City VARCHAR(100) NOT NULL DEFAULT '',
  Pincode VARCHAR(20) NOT NULL DEFAULT '',
  EmailId1 VARCHAR(200) NOT NULL DEFAULT '',
  EmailId2 VARCHAR(200) NOT NULL DEFAULT '',
  ContactNO1 VARCHAR(20) NOT NULL DEFAULT '',
  ContactNO2 VARCHAR(20) NOT NULL DEFAULT '',
  DateOfBirth VARCHAR(50) NOT NULL DEFAULT '',
  Qualification VARCHAR(200) NOT NULL DEFAULT '',
  Gender VARCHAR(20) NOT NULL DEFAULT '',
  Age VARCHAR(10) NOT NULL DEFAULT '',
  ServiceTypeId BIGINT NOT NULL,
  ProfileImage VARCHAR(200) NOT NULL DEFAULT '',
  OrgImage VARCHAR(200) NOT NULL DEFAULT '',
  IsProfileUpdated BOOLEAN NOT NULL DEFAULT 0,
  CreateDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE UserReference (
  RegistartionId BIGINT PRIMARY KEY,
  ReferenceByName VARCHAR(200) NOT NULL,
  ReferenceByAddress VARCHAR(300) NOT NULL,
  ReferenceByContactNo VARCHAR(20) NOT NULL,
  EmergencyContactPerson VARCHAR(200) NOT NULL,
  EmergencyAddress VARCHAR(300) NOT NULL,
  EmergencyContactNo VARCHAR(20) NOT NULL,
  EmergencyRelationship VARCHAR(100) NOT NULL
);

CREATE TABLE Login (
  LoginId BIGINT AUTO_INCREMENT PRIMARY KEY,
  RegistartionId BIGINT NOT NULL,
  MobileNo VARCHAR(20) NOT NULL,
  Password VARCHAR(1000) NOT NULL DEFAULT '',
  FirstTimePasswordChanged TINYINT UNSIGNED NOT NULL DEFAULT 0,
  SessionStamp VARCHAR(64) NOT NULL DEFAULT '',
  SessionTime DATETIME NULL,
  CreateDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY (MobileNo),
  KEY (RegistartionId)
);

CREATE TABLE UserService (
  UserServiceId BIGINT AUTO_INCREMENT PRIMARY KEY,
  LoginId BIGINT NOT NULL,
  ServiceId BIGINT NOT NULL,
  KEY (LoginId),
  KEY (ServiceId)
);

CREATE TABLE UserFamily (
  FamilyId BIGINT AUTO_INCREMENT PRIMARY KEY,
  LoginId BIGINT NOT NULL,
  FamilyMemName VARCHAR(200) NOT NULL,
  Relationship VARCHAR(100) NOT NULL,
  KEY (LoginId)
);

CREATE TABLE UserPolicy (
  LoginId BIGINT PRIMARY KEY,
  ShareMobileNo BOOLEAN NOT NULL DEFAULT 0,
  ShareEmailId BOOLEAN NOT NULL DEFAULT 0,
  ShareOtherContactDetail BOOLEAN NOT NULL DEFAULT 0,
  ShareMobileNoConfirm BOOLEAN NOT NULL DEFAULT 0,
  ShareEmailIdConfirm BOOLEAN NOT NULL DEFAULT 0,
  ShareOtherContactDetailConfirm BOOLEAN NOT NULL DEFAULT 0,
  CreatedDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  UpdateDateTime DATETIME NULL
);

CREATE TABLE EventMaster (
  EventId BIGINT AUTO_INCREMENT PRIMARY KEY,
  LoginId BIGINT NOT NULL,
  EventDate DATE NOT NULL,
  EventTitle VARCHAR(300) NOT NULL,
  EventAddress VARCHAR(500) NOT NULL,
  OrgName VARCHAR(200) NOT NULL,
  HandlerName VARCHAR(200) NOT NULL,
  HandlerAddress VARCHAR(500) NOT NULL,
  HandlerMobile1 VARCHAR(20) NOT NULL,
  HandlerMobile2 VARCHAR(20) NOT NULL,
  HandlerEmail1 VARCHAR(200) NOT NULL,
  HandlerEmail2 VARCHAR(200) NOT NULL,
  EventType VARCHAR(100) NOT NULL,
  NoOfMembers INT NOT NULL,
  EventCelebrateOrgName VARCHAR(200) NOT NULL,
  EventCelebrateOrgAddress VARCHAR(500) NOT NULL,
  EventCelebrateOrgMobile1 VARCHAR(20) NOT NULL,
  EventCelebrateOrgMobile2 VARCHAR(20) NOT NULL,
  EventCelebrateOrgEmail1 VARCHAR(200) NOT NULL,
  EventCelebrateOrgEmail2 VARCHAR(200) NOT NULL,
  EventDetails TEXT NOT NULL,
  CreateDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY (LoginId)
);

CREATE TABLE EventwiseService (
  EventServiceId BIGINT AUTO_INCREMENT PRIMARY KEY,
  EventId BIGINT NOT NULL,
  ServiceId BIGINT NOT NULL,
  KEY (EventId),
  KEY (ServiceId)
);

CREATE TABLE Beneficial (
  BeneficialId BIGINT AUTO_INCREMENT PRIMARY KEY,
  EventId BIGINT NOT NULL,
  BeneficialName VARCHAR(300),
  Status BOOLEAN NOT NULL DEFAULT 1,
  CreatedDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY (EventId)
);

CREATE TABLE EventImage (
  EventImageId BIGINT AUTO_INCREMENT PRIMARY KEY,
  EventId BIGINT NOT NULL,
  EventImageName VARCHAR(200) NOT NULL,
  CreatedDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY (EventId)
);

-- Banners and videos: no operation writes them; whoever runs the service fills these tables.
CREATE TABLE Banner (
  BannerId BIGINT AUTO_INCREMENT PRIMARY KEY,
  BannerImage VARCHAR(200) NOT NULL,
  Status BOOLEAN NOT NULL DEFAULT 1,
  CreatedDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE ServiceBanner (
  BannerId BIGINT AUTO_INCREMENT PRIMARY KEY,
  ServiceId BIGINT NOT NULL,
  BannerImageName VARCHAR(200) NOT NULL,
  Status BOOLEAN NOT NULL DEFAULT 1,
  CreatedDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY (ServiceId)
);

CREATE TABLE Video (
  VideoId BIGINT AUTO_INCREMENT PRIMARY KEY,
  ServiceId BIGINT NOT NULL,
  videolink VARCHAR(500) NOT NULL,
  Status BOOLEAN NOT NULL DEFAULT 1,
  CreatedDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY (ServiceId)
);

CREATE TABLE Donor (
  DonorId BIGINT AUTO_INCREMENT PRIMARY KEY,
  RegistartionId BIGINT NOT NULL,
  ServiceId BIGINT NOT NULL,
  Weight DECIMAL(6,2) NOT NULL,
  BloodGroup VARCHAR(10) NOT NULL,
  Status BOOLEAN NOT NULL DEFAULT 1,
  CreatedDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY (ServiceId)
);

CREATE TABLE BloodRequest (
  BloodRequestId BIGINT AUTO_INCREMENT PRIMARY KEY,
  RegistartionId BIGINT NOT NULL,
  ServiceId BIGINT NOT NULL,
  Remarks VARCHAR(1000) NOT NULL,
  CreatedDateTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  KEY (ServiceId)
);

CREATE TABLE VolunteerCoordinator (
  LoginId BIGINT NOT NULL,
  ServiceId BIGINT NOT NULL,
  IsVolunteer BOOLEAN NOT NULL,
  IsCoordinator BOOLEAN NOT NULL,
  PRIMARY KEY (LoginId, ServiceId)
);

DELIMITER //

-- Services

CREATE PROCEDURE Get_All_Service()
BEGIN
  SELECT ServiceId, ServiceName, ServiceNameGuj, ServiceIcon, Status, CreateDateTime FROM Service ORDER BY ServiceId;
END //

CREATE PROCEDURE Service_Get(IN p_ServiceId INT)
BEGIN
  SELECT ServiceId AS ServiceID, ServiceName, ServiceNameGuj, ServiceIcon, IFNULL(BannerDetails, '') AS BannerDetails, Status, CreateDateTime
  FROM Service WHERE p_ServiceId = 0 OR ServiceId = p_ServiceId ORDER BY ServiceId;
END //

CREATE PROCEDURE Service_Save(IN ServiceId BIGINT, IN ServiceName VARCHAR(200), IN ServiceNameGuj VARCHAR(200))
BEGIN
  IF EXISTS (SELECT 1 FROM Service s WHERE s.ServiceId = ServiceId) THEN
    UPDATE Service s SET s.ServiceName = ServiceName, s.ServiceNameGuj = ServiceNameGuj WHERE s.ServiceId = ServiceId;
  ELSE
    INSERT INTO Service (ServiceId, ServiceName, ServiceNameGuj) VALUES (NULLIF(ServiceId, 0), ServiceName, ServiceNameGuj);
  END IF;
END //

CREATE PROCEDURE Service_Delete(IN ServiceId BIGINT)
BEGIN
  DELETE s FROM Service s WHERE s.ServiceId = ServiceId;
END //

-- Registration and login

CREATE PROCEDURE SP_check_mobileno_Duplicate(IN ContactNO1 VARCHAR(20))
BEGIN
  SELECT COUNT(*) FROM Login l WHERE l.MobileNo = ContactNO1;
END //

CREATE PROCEDURE Registration_organization_Save(IN RegistartionId BIGINT, IN OrgName VARCHAR(200), IN OrgAddress1 VARCHAR(300),
  IN OrgAddress2 VARCHAR(300), IN OrgEstDate VARCHAR(50), IN ContactPersonName VARCHAR(200), IN Address1 VARCHAR(300),
  IN Address2 VARCHAR(300), IN State VARCHAR(100), IN City VARCHAR(100), IN Pincode VARCHAR(20), IN EmailId1 VARCHAR(200),
  IN EmailId2 VARCHAR(200), IN ContactNO1 VARCHAR(20), IN ContactNO2 VARCHAR(20), IN DateOfBirth VARCHAR(50),
  IN Qualification VARCHAR(200), IN Gender VARCHAR(20), IN Age VARCHAR(10), IN ServiceTypeId BIGINT)
BEGIN
  IF EXISTS (SELECT 1 FROM Registration r WHERE r.RegistartionId = RegistartionId) THEN
    UPDATE Registration r SET r.OrgName = OrgName, r.OrgAddress1 = OrgAddress1, r.OrgAddress2 = OrgAddress2, r.OrgEstDate = OrgEstDate,
      r.ContactPersonName = ContactPersonName, r.Address1 = Address1, r.Address2 = Address2, r.State = State, r.City = City,
      r.Pincode = Pincode, r.EmailId1 = EmailId1, r.EmailId2 = EmailId2, r.ContactNO1 = ContactNO1, r.ContactNO2 = ContactNO2,
      r.DateOfBirth = DateOfBirth, r.Qualification = Qualification, r.Gender = Gender, r.Age = Age, r.ServiceTypeId = ServiceTypeId
    WHERE r.RegistartionId = RegistartionId;
    SELECT RegistartionId;
  ELSE
    INSERT INTO Registration (OrgName, OrgAddress1, OrgAddress2, OrgEstDate, ContactPersonName, Address1, Address2, State, City,
      Pincode, EmailId1, EmailId2, ContactNO1, ContactNO2, DateOfBirth, Qualification, Gender, Age, ServiceTypeId)
    VALUES (OrgName, OrgAddress1, OrgAddress2, OrgEstDate, ContactPersonName, Address1, Address2, State, City,
      Pincode, EmailId1, EmailId2, ContactNO1, ContactNO2, DateOfBirth, Qualification, Gender, Age, ServiceTypeId);
    SELECT LAST_INSERT_ID();
  END IF;
END //

CREATE PROCEDURE Registration_Individual_Save(IN RegistartionId BIGINT, IN ContactPersonName VARCHAR(200), IN Address1 VARCHAR(300),
  IN Address2 VARCHAR(300), IN State VARCHAR(100), IN City VARCHAR(100), IN Pincode VARCHAR(20), IN EmailId1 VARCHAR(200),
  IN EmailId2 VARCHAR(200), IN ContactNO1 VARCHAR(20), IN ContactNO2 VARCHAR(20), IN DateOfBirth VARCHAR(50),
  IN Qualification VARCHAR(200), IN Gender VARCHAR(20), IN Age VARCHAR(10), IN ServiceTypeId BIGINT)
BEGIN
  IF EXISTS (SELECT 1 FROM Registration r WHERE r.RegistartionId = RegistartionId) THEN
    UPDATE Registration r SET r.ContactPersonName = ContactPersonName, r.Address1 = Address1, r.Address2 = Address2,
      r.State = State, r.City = City, r.Pincode = Pincode, r.EmailId1 = EmailId1, r.EmailId2 = EmailId2, r.ContactNO1 = ContactNO1,
      r.ContactNO2 = ContactNO2, r.DateOfBirth = DateOfBirth, r.Qualification = Qualification, r.Gender = Gender, r.Age = Age,
      r.ServiceTypeId = ServiceTypeId
    WHERE r.RegistartionId = RegistartionId;
    SELECT RegistartionId;
  ELSE
    INSERT INTO Registration (ContactPersonName, Address1, Address2, State, City, Pincode, EmailId1, EmailId2, ContactNO1,
      ContactNO2, DateOfBirth, Qualification, Gender, Age, ServiceTypeId)
    VALUES (ContactPersonName, Address1, Address2, State, City, Pincode, EmailId1, EmailId2, ContactNO1,
      ContactNO2, DateOfBirth, Qualification, Gender, Age, ServiceTypeId);
    SELECT LAST_INSERT_ID();
  END IF;
END //

CREATE PROCEDURE Login_Save(IN p_LoginID BIGINT, IN p_RegistartionID BIGINT, IN p_MobileNo VARCHAR(20), IN p_Password VARCHAR(1000),
  IN p_FirstTimePasswordChanged INT)
BEGIN
  IF EXISTS (SELECT 1 FROM Login WHERE LoginId = p_LoginID) THEN
    UPDATE Login SET RegistartionId = p_RegistartionID, MobileNo = p_MobileNo, Password = p_Password,
      FirstTimePasswordChanged = p_FirstTimePasswordChanged WHERE LoginId = p_LoginID;
    SELECT p_LoginID;
  ELSE
    INSERT INTO Login (RegistartionId, MobileNo, Password, FirstTimePasswordChanged)
    VALUES (p_RegistartionID, p_MobileNo, p_Password, p_FirstTimePasswordChanged);
    SELECT LAST_INSERT_ID();
  END IF;
END //

CREATE PROCEDURE User_Service_Save(IN p_LoginId BIGINT, IN p_ServiceID BIGINT)
BEGIN
  INSERT INTO UserService (LoginId, ServiceId) VALUES (p_LoginId, p_ServiceID);
END //

CREATE PROCEDURE SP_valid_user_check(IN ContactNO1 VARCHAR(20))
BEGIN
  SELECT l.LoginId, l.FirstTimePasswordChanged FROM Login l WHERE l.MobileNo = ContactNO1;
END //

CREATE PROCEDURE SP_ChangePassword_By_user(IN ContactNO1 VARCHAR(20), IN Password VARCHAR(1000), IN FirstTimePasswordChanged TINYINT UNSIGNED)
BEGIN
  UPDATE Login l SET l.Password = Password, l.FirstTimePasswordChanged = FirstTimePasswordChanged WHERE l.MobileNo = ContactNO1;
END //

CREATE PROCEDURE Login_user(IN MobileNo VARCHAR(20))
BEGIN
  SELECT l.LoginId, l.Password FROM Login l WHERE l.MobileNo = MobileNo;
END //

-- Sessions: User_login draws a stamp, from which the SessionId is derived; it lapses after 30 days or at the next login.
CREATE PROCEDURE Login_Session_Save(IN p_LoginId BIGINT, IN p_SessionStamp VARCHAR(64))
BEGIN
  UPDATE Login SET SessionStamp = p_SessionStamp, SessionTime = NOW() WHERE LoginId = p_LoginId;
END //

CREATE PROCEDURE Login_Session_Get(IN p_LoginId VARCHAR(20))
BEGIN
  SELECT SessionStamp FROM Login WHERE LoginId = p_LoginId AND SessionTime > NOW() - INTERVAL 30 DAY;
END //

CREATE PROCEDURE SP_Get_LoginId_By_MobileNo(IN MobileNo VARCHAR(20))
BEGIN
  SELECT l.LoginId FROM Login l WHERE l.MobileNo = MobileNo;
END //

CREATE PROCEDURE SP_Get_LoginId_By_RegistartionId(IN p_RegistartionId BIGINT)
BEGIN
  SELECT LoginId FROM Login WHERE RegistartionId = p_RegistartionId;
END //

CREATE PROCEDURE SP_Get_LoginInfo_By_MobileNo(IN p_MobileNo VARCHAR(20))
BEGIN
  SELECT LoginId, RegistartionId, MobileNo FROM Login WHERE MobileNo = p_MobileNo;
END //

-- Profile, references, family, user services

CREATE PROCEDURE Get_User_Info_By_registrationId(IN p_RegistartionId BIGINT)
BEGIN
  SELECT RegistartionId, OrgName, OrgAddress1, OrgAddress2, OrgEstDate, ContactPersonName, Address1, Address2, State, City,
    Pincode, EmailId1, EmailId2, ContactNO1, ContactNO2, DateOfBirth, Qualification, Gender, Age, ServiceTypeId, ProfileImage
  FROM Registration WHERE RegistartionId = p_RegistartionId;
END //

CREATE PROCEDURE SP_Update_Profile(IN RegistartionId BIGINT, IN OrgName VARCHAR(200), IN OrgAddress1 VARCHAR(300),
  IN OrgAddress2 VARCHAR(300), IN OrgEstDate VARCHAR(50), IN ContactPersonName VARCHAR(200), IN Address1 VARCHAR(300),
  IN Address2 VARCHAR(300), IN State VARCHAR(100), IN City VARCHAR(100), IN Pincode VARCHAR(20), IN EmailId1 VARCHAR(200),
  IN EmailId2 VARCHAR(200), IN ContactNO1 VARCHAR(20), IN ContactNO2 VARCHAR(20), IN DateOfBirth VARCHAR(50),
  IN Qualification VARCHAR(200), IN Gender VARCHAR(20), IN Age VARCHAR(10), IN ServiceTypeId BIGINT,
  IN ProfileImage VARCHAR(200), IN OrgImage VARCHAR(200), IN IsProfileUpdated BOOLEAN)
BEGIN
  -- An empty image name means no new image was sent: the stored one stays.
  UPDATE Registration r SET r.OrgName = OrgName, r.OrgAddress1 = OrgAddress1, r.OrgAddress2 = OrgAddress2, r.OrgEstDate = OrgEstDate,
    r.ContactPersonName = ContactPersonName, r.Address1 = Address1, r.Address2 = Address2, r.State = State, r.City = City,
    r.Pincode = Pincode, r.EmailId1 = EmailId1, r.EmailId2 = EmailId2, r.ContactNO1 = ContactNO1, r.ContactNO2 = ContactNO2,
    r.DateOfBirth = DateOfBirth, r.Qualification = Qualification, r.Gender = Gender, r.Age = Age, r.ServiceTypeId = ServiceTypeId,
    r.ProfileImage = IF(ProfileImage = '', r.ProfileImage, ProfileImage), r.OrgImage = IF(OrgImage = '', r.OrgImage, OrgImage),
    r.IsProfileUpdated = IsProfileUpdated
  WHERE r.RegistartionId = RegistartionId;
END //

CREATE PROCEDURE SP_Update_Profile_2(IN p_RegistartionId BIGINT, IN p_ReferenceName VARCHAR(200), IN p_ReferenceAddress VARCHAR(300),
  IN p_ReferenceContactNo VARCHAR(20), IN p_EmergencyPersonName VARCHAR(200), IN p_EmergencyPersonAddress VARCHAR(300),
  IN p_EmergencyContactNo VARCHAR(20), IN p_EmergencyPersonRelationship VARCHAR(100))
BEGIN
  INSERT INTO UserReference (RegistartionId, ReferenceByName, ReferenceByAddress, ReferenceByContactNo, EmergencyContactPerson,
    EmergencyAddress, EmergencyContactNo, EmergencyRelationship)
  VALUES (p_RegistartionId, p_ReferenceName, p_ReferenceAddress, p_ReferenceContactNo, p_EmergencyPersonName,
    p_EmergencyPersonAddress, p_EmergencyContactNo, p_EmergencyPersonRelationship)
  ON DUPLICATE KEY UPDATE ReferenceByName = p_ReferenceName, ReferenceByAddress = p_ReferenceAddress,
    ReferenceByContactNo = p_ReferenceContactNo, EmergencyContactPerson = p_EmergencyPersonName,
    EmergencyAddress = p_EmergencyPersonAddress, EmergencyContactNo = p_EmergencyContactNo,
    EmergencyRelationship = p_EmergencyPersonRelationship;
END //

CREATE PROCEDURE SP_User_ReferenceDetails_Get(IN p_LoginId BIGINT)
BEGIN
  SELECT u.ReferenceByName, u.ReferenceByAddress, u.ReferenceByContactNo, u.EmergencyContactPerson AS EmergencyConatactPerson,
    u.EmergencyContactNo, u.EmergencyAddress, u.EmergencyRelationship
  FROM Login l JOIN UserReference u ON u.RegistartionId = l.RegistartionId WHERE l.LoginId = p_LoginId;
END //

CREATE PROCEDURE SP_Get_Service_By_LoginId(IN p_LoginId BIGINT)
BEGIN
  SELECT s.ServiceId AS ServiceID, s.ServiceName, s.ServiceNameGuj, s.Status
  FROM UserService us JOIN Service s ON s.ServiceId = us.ServiceId WHERE us.LoginId = p_LoginId ORDER BY s.ServiceId;
END //

CREATE PROCEDURE SP_delete_Service_By_LoginId(IN p_LoginId BIGINT)
BEGIN
  DELETE FROM UserService WHERE LoginId = p_LoginId;
END //

CREATE PROCEDURE SP_User_FamilyDetails_delete_By_Login(IN p_LoginId BIGINT)
BEGIN
  DELETE FROM UserFamily WHERE LoginId = p_LoginId;
END //

CREATE PROCEDURE SP_User_FamilyDetails_Save(IN p_LoginId BIGINT, IN p_MemName VARCHAR(200), IN p_MemRelation VARCHAR(100))
BEGIN
  INSERT INTO UserFamily (LoginId, FamilyMemName, Relationship) VALUES (p_LoginId, p_MemName, p_MemRelation);
END //

CREATE PROCEDURE SP_User_FamilyDetails_Get(IN p_LoginId BIGINT)
BEGIN
  SELECT FamilyMemName, Relationship FROM UserFamily WHERE LoginId = p_LoginId ORDER BY FamilyId;
END //

CREATE PROCEDURE SP_Get_AllUser_By_ServiceId(IN p_LoginId BIGINT, IN p_ServiceId BIGINT)
BEGIN
  SELECT r.RegistartionId, r.OrgName, r.OrgAddress1, r.OrgAddress2, r.OrgEstDate, r.ContactPersonName, r.Address1, r.Address2,
    r.State, r.City, r.Pincode, r.EmailId1, r.EmailId2, r.ContactNO1, r.ContactNO2, r.DateOfBirth, r.Qualification, r.Gender,
    r.Age, r.ServiceTypeId, u.ReferenceByName, u.ReferenceByAddress, u.ReferenceByContactNo, u.EmergencyContactPerson,
    u.EmergencyContactNo, u.EmergencyRelationship, s.ServiceName, s.ServiceNameGuj, s.ServiceId, p.ShareMobileNo,
    p.ShareEmailId, p.ShareOtherContactDetail, p.ShareMobileNoConfirm, p.ShareOtherContactDetailConfirm, l.LoginId, l.MobileNo
  FROM UserService us
    JOIN Service s ON s.ServiceId = us.ServiceId
    JOIN Login l ON l.LoginId = us.LoginId
    JOIN Registration r ON r.RegistartionId = l.RegistartionId
    LEFT JOIN UserReference u ON u.RegistartionId = r.RegistartionId
    LEFT JOIN UserPolicy p ON p.LoginId = l.LoginId
  WHERE us.ServiceId = p_ServiceId ORDER BY l.LoginId;
END //

-- Policy: created by LoginId, read and edited by mobile number

CREATE PROCEDURE SP_Add_User_Policy(IN p_LoginId VARCHAR(20))
BEGIN
  INSERT IGNORE INTO UserPolicy (LoginId) VALUES (CAST(p_LoginId AS INTEGER));
END //

CREATE PROCEDURE SP_User_Policy_Get(IN p_MobileNo VARCHAR(20))
BEGIN
  SELECT l.MobileNo, p.ShareMobileNo, p.ShareEmailId, p.ShareOtherContactDetail, p.ShareMobileNoConfirm, p.ShareEmailIdConfirm,
    p.ShareOtherContactDetailConfirm, p.CreatedDateTime, p.UpdateDateTime
  FROM UserPolicy p JOIN Login l ON l.LoginId = p.LoginId WHERE l.MobileNo = p_MobileNo;
END //

CREATE PROCEDURE SP_User_Policy_Edit(IN p_MobileNo VARCHAR(20), IN p_ShareMobileNo BOOLEAN, IN p_ShareEmailId BOOLEAN,
  IN p_ShareOtherContactDetail BOOLEAN, IN p_ShareMobileNoConfirm BOOLEAN, IN p_ShareEmailIdConfirm BOOLEAN,
  IN p_ShareOtherContactDetailConfirm BOOLEAN, IN p_CreatedDateTime DATETIME)
BEGIN
  UPDATE UserPolicy p JOIN Login l ON l.LoginId = p.LoginId
  SET p.ShareMobileNo = p_ShareMobileNo, p.ShareEmailId = p_ShareEmailId, p.ShareOtherContactDetail = p_ShareOtherContactDetail,
    p.ShareMobileNoConfirm = p_ShareMobileNoConfirm, p.ShareEmailIdConfirm = p_ShareEmailIdConfirm,
    p.ShareOtherContactDetailConfirm = p_ShareOtherContactDetailConfirm, p.UpdateDateTime = p_CreatedDateTime
  WHERE l.MobileNo = p_MobileNo;
END //

-- Events

CREATE PROCEDURE EventMaster_Save(IN EventId BIGINT, IN LoginId BIGINT, IN EventDate DATETIME, IN EventTitle VARCHAR(300),
  IN EventAddress VARCHAR(500), IN OrgName VARCHAR(200), IN HandlerName VARCHAR(200), IN HandlerAddress VARCHAR(500),
  IN HandlerMobile1 VARCHAR(20), IN HandlerMobile2 VARCHAR(20), IN HandlerEmail1 VARCHAR(200), IN HandlerEmail2 VARCHAR(200),
  IN EventType VARCHAR(100), IN NoOfMembers INT, IN EventCelebrateOrgName VARCHAR(200), IN EventCelebrateOrgAddress VARCHAR(500),
  IN EventCelebrateOrgMobile1 VARCHAR(20), IN EventCelebrateOrgMobile2 VARCHAR(20), IN EventCelebrateOrgEmail1 VARCHAR(200),
  IN EventCelebrateOrgEmail2 VARCHAR(200), IN EventDetails TEXT)
BEGIN
  IF EXISTS (SELECT 1 FROM EventMaster e WHERE e.EventId = EventId AND e.LoginId <> LoginId) THEN
    -- Another login's event: left as it is.
    SELECT 0;
  ELSEIF EXISTS (SELECT 1 FROM EventMaster e WHERE e.EventId = EventId) THEN
    UPDATE EventMaster e SET e.LoginId = LoginId, e.EventDate = EventDate, e.EventTitle = EventTitle, e.EventAddress = EventAddress,
      e.OrgName = OrgName, e.HandlerName = HandlerName, e.HandlerAddress = HandlerAddress, e.HandlerMobile1 = HandlerMobile1,
      e.HandlerMobile2 = HandlerMobile2, e.HandlerEmail1 = HandlerEmail1, e.HandlerEmail2 = HandlerEmail2, e.EventType = EventType,
      e.NoOfMembers = NoOfMembers, e.EventCelebrateOrgName = EventCelebrateOrgName, e.EventCelebrateOrgAddress = EventCelebrateOrgAddress,
      e.EventCelebrateOrgMobile1 = EventCelebrateOrgMobile1, e.EventCelebrateOrgMobile2 = EventCelebrateOrgMobile2,
      e.EventCelebrateOrgEmail1 = EventCelebrateOrgEmail1, e.EventCelebrateOrgEmail2 = EventCelebrateOrgEmail2,
      e.EventDetails = EventDetails
    WHERE e.EventId = EventId;
    SELECT EventId;
  ELSE
    INSERT INTO EventMaster (LoginId, EventDate, EventTitle, EventAddress, OrgName, HandlerName, HandlerAddress, HandlerMobile1,
      HandlerMobile2, HandlerEmail1, HandlerEmail2, EventType, NoOfMembers, EventCelebrateOrgName, EventCelebrateOrgAddress,
      EventCelebrateOrgMobile1, EventCelebrateOrgMobile2, EventCelebrateOrgEmail1, EventCelebrateOrgEmail2, EventDetails)
    VALUES (LoginId, EventDate, EventTitle, EventAddress, OrgName, HandlerName, HandlerAddress, HandlerMobile1,
      HandlerMobile2, HandlerEmail1, HandlerEmail2, EventType, NoOfMembers, EventCelebrateOrgName, EventCelebrateOrgAddress,
      EventCelebrateOrgMobile1, EventCelebrateOrgMobile2, EventCelebrateOrgEmail1, EventCelebrateOrgEmail2, EventDetails);
    SELECT LAST_INSERT_ID();
  END IF;
END //

CREATE PROCEDURE SP_Eventwise_Service_Save(IN p_EventId BIGINT, IN p_ServiceId BIGINT)
BEGIN
  INSERT INTO EventwiseService (EventId, ServiceId) VALUES (p_EventId, p_ServiceId);
END //

CREATE PROCEDURE SP_Delete_Service_By_EventId(IN p_EventId BIGINT)
BEGIN
  DELETE FROM EventwiseService WHERE EventId = p_EventId;
END //

CREATE PROCEDURE Event_Beneficial_Save(IN p_EventId BIGINT, IN p_BeneficialName VARCHAR(300))
BEGIN
  INSERT INTO Beneficial (EventId, BeneficialName) VALUES (p_EventId, p_BeneficialName);
END //

CREATE PROCEDURE SP_Delete_Beneficial_By_EventId(IN p_EventId BIGINT)
BEGIN
  DELETE FROM Beneficial WHERE EventId = p_EventId;
END //

CREATE PROCEDURE SP_Delete_Event_By_EventID(IN p_EventId BIGINT, IN p_LoginId BIGINT)
BEGIN
  -- Only the login's own event; another's is left, and the caller gets no affected rows.
  IF EXISTS (SELECT 1 FROM EventMaster WHERE EventId = p_EventId AND LoginId = p_LoginId) THEN
    DELETE FROM EventwiseService WHERE EventId = p_EventId;
    DELETE FROM Beneficial WHERE EventId = p_EventId;
    DELETE FROM EventImage WHERE EventId = p_EventId;
    -- Last, so that the affected-row count the caller gets is that of the event itself.
    DELETE FROM EventMaster WHERE EventId = p_EventId;
  END IF;
END //

CREATE PROCEDURE SP_Share_EventDetails(IN p_EventId BIGINT, IN p_MobileNo VARCHAR(20))
BEGIN
  -- The share flags of the number's login count for its own event only: another's event is shared without contacts.
  SELECT e.EventId, e.EventTitle, e.EventAddress, e.OrgName, e.HandlerName, e.HandlerAddress, e.HandlerMobile1, e.HandlerEmail1,
    e.EventDate, e.EventCelebrateOrgName, e.EventCelebrateOrgAddress, e.EventCelebrateOrgMobile1, e.EventCelebrateOrgEmail1,
    sp.ShareMobileNo, sp.ShareEmailId, sp.ShareOtherContactDetail
  FROM EventMaster e
    LEFT JOIN (SELECT p.LoginId, p.ShareMobileNo, p.ShareEmailId, p.ShareOtherContactDetail
               FROM UserPolicy p JOIN Login l ON l.LoginId = p.LoginId WHERE l.MobileNo = p_MobileNo LIMIT 1) sp ON sp.LoginId = e.LoginId
  WHERE e.EventId = p_EventId;
END //

CREATE PROCEDURE SP_All_Event_view()
BEGIN
  SELECT EventId, EventTitle, EventDate, OrgName FROM EventMaster ORDER BY EventDate, EventId;
END //

CREATE PROCEDURE SP_Event_PastEvent()
BEGIN
  SELECT EventId, EventTitle, EventDate, OrgName FROM EventMaster WHERE EventDate < CURDATE() ORDER BY EventDate, EventId;
END //

CREATE PROCEDURE SP_Event_UpCommingEvent()
BEGIN
  SELECT EventId, EventTitle, EventDate, OrgName FROM EventMaster WHERE EventDate >= CURDATE() ORDER BY EventDate, EventId;
END //

CREATE PROCEDURE SP_Event_View_By_EventID(IN p_EventId BIGINT, IN p_LoginId BIGINT)
BEGIN
  -- Phones and emails go to the event's own login, and to others as far as the owner's policy shares them.
  SELECT e.EventId, e.EventTitle, e.EventAddress, e.EventDate, e.OrgName, e.HandlerName, e.HandlerAddress,
    IF(e.LoginId = p_LoginId OR p.ShareMobileNo, e.HandlerMobile1, '') AS HandlerMobile1,
    IF(e.LoginId = p_LoginId OR p.ShareMobileNo, e.HandlerMobile2, '') AS HandlerMobile2,
    IF(e.LoginId = p_LoginId OR p.ShareEmailId, e.HandlerEmail1, '') AS HandlerEmail1,
    IF(e.LoginId = p_LoginId OR p.ShareEmailId, e.HandlerEmail2, '') AS HandlerEmail2,
    e.EventType, e.NoOfMembers, e.EventCelebrateOrgName, e.EventCelebrateOrgAddress,
    IF(e.LoginId = p_LoginId OR p.ShareMobileNo, e.EventCelebrateOrgMobile1, '') AS EventCelebrateOrgMobile1,
    IF(e.LoginId = p_LoginId OR p.ShareMobileNo, e.EventCelebrateOrgMobile2, '') AS EventCelebrateOrgMobile2,
    IF(e.LoginId = p_LoginId OR p.ShareEmailId, e.EventCelebrateOrgEmail1, '') AS EventCelebrateOrgEmail1,
    IF(e.LoginId = p_LoginId OR p.ShareEmailId, e.EventCelebrateOrgEmail2, '') AS EventCelebrateOrgEmail2,
    e.EventDetails, e.CreateDateTime
  FROM EventMaster e LEFT JOIN UserPolicy p ON p.LoginId = e.LoginId WHERE e.EventId = p_EventId;
END //

CREATE PROCEDURE SP_Event_View_By_LoginID(IN p_LoginId BIGINT)
BEGIN
  SELECT EventId, EventTitle, EventAddress, EventDate, OrgName, HandlerName, HandlerAddress, HandlerMobile1, HandlerMobile2,
    HandlerEmail1, HandlerEmail2, EventType, NoOfMembers, EventCelebrateOrgName, EventCelebrateOrgAddress, EventCelebrateOrgMobile1,
    EventCelebrateOrgMobile2, EventCelebrateOrgEmail1, EventCelebrateOrgEmail2, EventDetails, CreateDateTime
  FROM EventMaster WHERE LoginId = p_LoginId ORDER BY EventDate, EventId;
END //

CREATE PROCEDURE SP_Event_View_By_ServiceId(IN p_ServiceId BIGINT)
BEGIN
  SELECT DISTINCT e.EventId, e.EventTitle, e.EventAddress, e.EventDate, e.OrgName
  FROM EventMaster e JOIN EventwiseService es ON es.EventId = e.EventId WHERE es.ServiceId = p_ServiceId ORDER BY e.EventDate, e.EventId;
END //

CREATE PROCEDURE Service_Wise_PastEvent(IN p_ServiceId BIGINT)
BEGIN
  SELECT DISTINCT e.EventId, e.EventTitle, e.EventDate, e.OrgName
  FROM EventMaster e JOIN EventwiseService es ON es.EventId = e.EventId
  WHERE es.ServiceId = p_ServiceId AND e.EventDate < CURDATE() ORDER BY e.EventDate, e.EventId;
END //

CREATE PROCEDURE Service_Wise_UpCommingEvent(IN p_ServiceId BIGINT)
BEGIN
  SELECT DISTINCT e.EventId, e.EventTitle, e.EventDate, e.OrgName
  FROM EventMaster e JOIN EventwiseService es ON es.EventId = e.EventId
  WHERE es.ServiceId = p_ServiceId AND e.EventDate >= CURDATE() ORDER BY e.EventDate, e.EventId;
END //

CREATE PROCEDURE SP_Get_Service_By_EventId(IN p_EventId BIGINT)
BEGIN
  SELECT s.ServiceId AS ServiceID, s.ServiceName, s.ServiceNameGuj, s.Status
  FROM EventwiseService es JOIN Service s ON s.ServiceId = es.ServiceId WHERE es.EventId = p_EventId ORDER BY es.EventServiceId;
END //

CREATE PROCEDURE Get_Benefical_By_EventId(IN p_EventId BIGINT)
BEGIN
  SELECT BeneficialId, BeneficialName, EventId, Status FROM Beneficial WHERE EventId = p_EventId ORDER BY BeneficialId;
END //

CREATE PROCEDURE Get_Benefical_All()
BEGIN
  SELECT BeneficialId, BeneficialName, EventId, Status, CreatedDateTime FROM Beneficial ORDER BY BeneficialId;
END //

-- Event images

CREATE PROCEDURE SP_Event_Image_Upload(IN p_EventId BIGINT, IN p_EventImageName VARCHAR(200))
BEGIN
  INSERT INTO EventImage (EventId, EventImageName) VALUES (p_EventId, p_EventImageName);
END //

CREATE PROCEDURE SP_Event_Image_Delete(IN p_EventImageId BIGINT, IN p_LoginId BIGINT)
BEGIN
  -- Only an image of the login's own event.
  DELETE i FROM EventImage i JOIN EventMaster e ON e.EventId = i.EventId WHERE i.EventImageId = p_EventImageId AND e.LoginId = p_LoginId;
END //

CREATE PROCEDURE SP_Event_Image_Get(IN p_EventId BIGINT)
BEGIN
  SELECT EventImageId, EventId, EventImageName FROM EventImage WHERE EventId = p_EventId ORDER BY EventImageId;
END //

CREATE PROCEDURE SP_Event_Image_All_Get()
BEGIN
  SELECT EventImageId, EventId, EventImageName FROM EventImage ORDER BY EventImageId;
END //

-- Banners and videos

CREATE PROCEDURE SP_Banner_Get()
BEGIN
  SELECT BannerId, BannerImage, Status, CreatedDateTime FROM Banner ORDER BY BannerId;
END //

CREATE PROCEDURE SP_Banner_Get_By_ServiceId(IN p_ServiceId BIGINT)
BEGIN
  SELECT BannerId, BannerImageName, Status, CreatedDateTime FROM ServiceBanner WHERE ServiceId = p_ServiceId ORDER BY BannerId;
END //

CREATE PROCEDURE SP_Video_Get_By_ServiceId(IN p_ServiceId BIGINT)
BEGIN
  SELECT VideoId, videolink, Status, CreatedDateTime FROM Video WHERE ServiceId = p_ServiceId ORDER BY VideoId;
END //

-- Donors, blood requests, volunteers

CREATE PROCEDURE SP_check_Donor_Service_Duplicate(IN RegistartionId BIGINT, IN ServiceId BIGINT)
BEGIN
  SELECT COUNT(*) FROM Donor d WHERE d.RegistartionId = RegistartionId AND d.ServiceId = ServiceId;
END //

CREATE PROCEDURE Donor_Save(IN RegistartionId BIGINT, IN ServiceId BIGINT, IN Weight DECIMAL(6,2), IN BloodGroup VARCHAR(10))
BEGIN
  INSERT INTO Donor (RegistartionId, ServiceId, Weight, BloodGroup) VALUES (RegistartionId, ServiceId, Weight, BloodGroup);
  SELECT LAST_INSERT_ID();
END //

CREATE PROCEDURE SP_Get_TotalDonor_By_ServiceId(IN p_ServiceId BIGINT)
BEGIN
  SELECT d.RegistartionId, r.ContactPersonName, r.ContactNO1, r.DateOfBirth, r.State, r.City, d.ServiceId, d.Weight, r.Gender,
    d.BloodGroup, d.Status
  FROM Donor d JOIN Registration r ON r.RegistartionId = d.RegistartionId WHERE d.ServiceId = p_ServiceId ORDER BY d.DonorId;
END //

CREATE PROCEDURE SP_Get_Donor_Details(IN p_RegistartionId BIGINT, IN p_ServiceId BIGINT)
BEGIN
  SELECT d.RegistartionId, r.ContactPersonName, r.ContactNO1, r.DateOfBirth, r.State, r.City, d.ServiceId, d.Weight, r.Gender,
    d.BloodGroup, d.Status
  FROM Donor d JOIN Registration r ON r.RegistartionId = d.RegistartionId
  WHERE d.RegistartionId = p_RegistartionId AND d.ServiceId = p_ServiceId ORDER BY d.DonorId;
END //

CREATE PROCEDURE Blood_Request_Save(IN BloodRequestId BIGINT, IN RegistrationId BIGINT, IN ServiceId BIGINT, IN Remarks VARCHAR(1000))
BEGIN
  IF EXISTS (SELECT 1 FROM BloodRequest b WHERE b.BloodRequestId = BloodRequestId) THEN
    UPDATE BloodRequest b SET b.RegistartionId = RegistrationId, b.ServiceId = ServiceId, b.Remarks = Remarks
    WHERE b.BloodRequestId = BloodRequestId;
    SELECT BloodRequestId;
  ELSE
    INSERT INTO BloodRequest (RegistartionId, ServiceId, Remarks) VALUES (RegistrationId, ServiceId, Remarks);
    SELECT LAST_INSERT_ID();
  END IF;
END //

CREATE PROCEDURE Blood_Request_Delete_By_BloodRequestId(IN BloodRequestId BIGINT, IN RegistrationId BIGINT)
BEGIN
  DELETE b FROM BloodRequest b WHERE b.BloodRequestId = BloodRequestId AND b.RegistartionId = RegistrationId;
  SELECT ROW_COUNT();
END //

CREATE PROCEDURE SP_Get_TotalBloodRequest_By_ServiceId(IN p_ServiceId BIGINT)
BEGIN
  SELECT b.BloodRequestId, b.RegistartionId, b.ServiceId, r.ContactPersonName, r.ContactNO1, b.Remarks, b.CreatedDateTime
  FROM BloodRequest b JOIN Registration r ON r.RegistartionId = b.RegistartionId WHERE b.ServiceId = p_ServiceId
  ORDER BY b.BloodRequestId;
END //

CREATE PROCEDURE volunteer_coordinator_Save(IN LoginId BIGINT, IN ServiceId BIGINT, IN IsVolunteer BOOLEAN, IN IsCoordinator BOOLEAN)
BEGIN
  INSERT INTO VolunteerCoordinator (LoginId, ServiceId, IsVolunteer, IsCoordinator) VALUES (LoginId, ServiceId, IsVolunteer, IsCoordinator)
  ON DUPLICATE KEY UPDATE IsVolunteer = VALUES(IsVolunteer), IsCoordinator = VALUES(IsCoordinator);
  SELECT LoginId;
END //

CREATE PROCEDURE SP_Get_Volunteer_Coordinator_Details_Get(IN p_LoginId BIGINT, IN p_ServiceId BIGINT)
BEGIN
  SELECT LoginId, ServiceId, IsVolunteer, IsCoordinator FROM VolunteerCoordinator WHERE LoginId = p_LoginId AND ServiceId = p_ServiceId;
END //

DELIMITER ;
