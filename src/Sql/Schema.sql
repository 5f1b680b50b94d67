-- Schema of database webcrm: every table and column that the program names, and the procedure UpdateCRMState.
CREATE TABLE User_Master (User_Id int IDENTITY(1,1) PRIMARY KEY, User_Name varchar(50) NOT NULL)
CREATE TABLE Process (PID int IDENTITY(1,1) PRIMARY KEY, Process_Name varchar(50) NOT NULL, Process_Status bit NOT NULL)
CREATE TABLE Campaign_Master (Campaign_Id int IDENTITY(1,1) PRIMARY KEY, Campaign_Name varchar(50) NOT NULL, Process_Id int NOT NULL,
    Status bit NOT NULL, StartDate datetime, EndDate datetime, Type varchar(20), Default_Campaign bit NOT NULL, ACD_Code varchar(20))
CREATE TABLE Admin_Agent_Master (Agent_Id int IDENTITY(1,1) PRIMARY KEY, Agent_Name varchar(50) NOT NULL, Agent_Pwd varchar(50) NOT NULL,
    Pid int NOT NULL, Campaign_Id int, Team_Leader_Id int, Pwd_Change_On datetime, Disable bit NOT NULL)
CREATE TABLE Admin_Extention_Master (Extention_No varchar(20) PRIMARY KEY, Computer_Name varchar(50), Pid int, Agent_Name varchar(50),
    Campaign_Id int, TL_Name varchar(50), Caller_Id varchar(20), Called_No varchar(20), CRM_State varchar(50),
    Log_In_Time datetime, Last_Time datetime, State_Time datetime, PBX_Login bit)
CREATE TABLE Extention_ACD (Extention_No varchar(20) NOT NULL, Campaign_Id int NOT NULL, ACD_Code varchar(20))
CREATE TABLE Company_Setup (Company_Name varchar(100), Max_PhoneNo_Length int, SMTP_Port int, Enable_Ssl bit)
CREATE TABLE Ticket_Response_Log (Log_Id int IDENTITY(1,1) PRIMARY KEY, Log_Date datetime, From_Email varchar(100), To_EMail varchar(100),
    Subject varchar(200), EMail_Message nvarchar(max), Status varchar(100))
CREATE TABLE SMS_Log (Log_Id int IDENTITY(1,1) PRIMARY KEY, Log_Date datetime, Phone_No varchar(20), SMS_Message nvarchar(max),
    Delivery_Status varchar(200), User_Name varchar(50), Pid int)
CREATE TABLE Process_Master (Pid int NOT NULL, Field_Name varchar(50) NOT NULL, Field_Type varchar(50) NOT NULL)
CREATE TABLE Process_1_Master (Master_Id int IDENTITY(1,1) PRIMARY KEY, Phone_No varchar(20), Mobile_No varchar(20), Customer_Name varchar(100),
    ELVARO_InsertDate datetime, ELVARO_FileName varchar(100))
CREATE TABLE CRM_State_Log (Log_Id int IDENTITY(1,1) PRIMARY KEY, Log_Time datetime, State varchar(50), Extention_No varchar(20),
    Phone_No varchar(20), Unique_Id varchar(50), Agent_Name varchar(50), Pid int, Campaign_Id int, Break_Name varchar(50), Break_Id int)
GO
CREATE PROCEDURE UpdateCRMState @State varchar(50), @Extention_No varchar(20), @Phone_No varchar(20), @Unique_Id varchar(50),
    @Agent_Name varchar(50), @Pid int, @Campaign_Id int, @Break_Name varchar(50), @Break_Id int
AS
BEGIN
    UPDATE Admin_Extention_Master SET CRM_State = @State, State_Time = GETDATE(), Last_Time = GETDATE() WHERE Extention_No = @Extention_No
    INSERT INTO CRM_State_Log (Log_Time, State, Extention_No, Phone_No, Unique_Id, Agent_Name, Pid, Campaign_Id, Break_Name, Break_Id)
        VALUES (GETDATE(), @State, @Extention_No, @Phone_No, @Unique_Id, @Agent_Name, @Pid, @Campaign_Id, @Break_Name, @Break_Id)
END
GO
