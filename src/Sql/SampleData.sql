-- Sample data for database webcrm. Agent "agent1" logs in with password "secret" (stored as FunctionClass.GetHash gives it).
-- Extension 101 belongs to the computer whose address is 127.0.0.1: set Computer_Name to the address that Login finds.
INSERT INTO User_Master (User_Name) VALUES ('Team Leader')
INSERT INTO Process (Process_Name, Process_Status) VALUES ('Sales', 1)
INSERT INTO Process (Process_Name, Process_Status) VALUES ('Archive', 0)
INSERT INTO Process (Process_Name, Process_Status) VALUES ('Support', 1)
INSERT INTO Campaign_Master (Campaign_Name, Process_Id, Status, StartDate, EndDate, Type, Default_Campaign, ACD_Code) VALUES ('Sales Default', 1, 1, '2020-01-01', '2099-12-31', 'Outbound', 1, '5001')
INSERT INTO Campaign_Master (Campaign_Name, Process_Id, Status, StartDate, EndDate, Type, Default_Campaign, ACD_Code) VALUES ('Sales Inbound', 1, 1, '2020-01-01', '2020-12-31', 'Inbound', 0, '5002')
INSERT INTO Campaign_Master (Campaign_Name, Process_Id, Status, StartDate, EndDate, Type, Default_Campaign, ACD_Code) VALUES ('Sales Expired', 1, 1, '2020-01-01', '2020-12-31', 'Outbound', 0, '5003')
INSERT INTO Campaign_Master (Campaign_Name, Process_Id, Status, StartDate, EndDate, Type, Default_Campaign, ACD_Code) VALUES ('Support Calls', 3, 1, '2020-01-01', '2099-12-31', 'Outbound', 1, '6001')
INSERT INTO Campaign_Master (Campaign_Name, Process_Id, Status, StartDate, EndDate, Type, Default_Campaign, ACD_Code) VALUES ('Support Survey', 3, 1, '2020-01-01', '2099-12-31', 'Outbound', 0, '0')
INSERT INTO Admin_Agent_Master (Agent_Name, Agent_Pwd, Pid, Campaign_Id, Team_Leader_Id, Disable) VALUES ('agent1', 'C6-C0-96-87', 1, 1, 1, 0)
INSERT INTO Admin_Agent_Master (Agent_Name, Agent_Pwd, Pid, Campaign_Id, Team_Leader_Id, Disable) VALUES ('agent2', 'C6-C0-96-87', 3, 4, 1, 0)
INSERT INTO Admin_Agent_Master (Agent_Name, Agent_Pwd, Pid, Campaign_Id, Team_Leader_Id, Disable) VALUES ('olduser', 'C6-C0-96-87', 1, 1, 1, 1)
INSERT INTO Admin_Extention_Master (Extention_No, Computer_Name, Pid, CRM_State, PBX_Login) VALUES ('101', '127.0.0.1', 1, 'AdminLogout', 0)
INSERT INTO Extention_ACD (Extention_No, Campaign_Id, ACD_Code) VALUES ('101', 4, '6001')
INSERT INTO Company_Setup (Company_Name, Max_PhoneNo_Length, SMTP_Port, Enable_Ssl) VALUES ('GarraVik', 0, 25, 0)
GO
