-- A small company to sign in with (stubs/SignIn.aspx, employee code E001) and try the page.
-- Application dates are relative to today: date('now', '-6 days', 'weekday 1') is this week's Monday.

INSERT INTO Org_Levels (LevelID, ParentLevelID, LevelName) VALUES (1, 0, 'Sample Company'), (2, 1, 'Operations');

INSERT INTO UserGroups (UserGroup_Id, UserGroupName) VALUES (1, 'Approver'), (2, 'Employee');

INSERT INTO Employees (Employee_Id, Employee_Code_Id, Employee_Name, EmailId, LevelID, Category, Type, SwipeCard, ReportingTo, SanctionAuthority, UserGroup_Id, HasSpecialRights, LevelRights) VALUES
    (1, 'E001', 'Sara Mansour', 'sara.mansour@example.com', 2, 1, 1, 'C1001', NULL, NULL, 1, 0, '1,2'),
    (2, 'E002', 'Omar Haddad', 'omar.haddad@example.com', 2, 1, 1, 'C1002', 1, 1, 2, 0, ''),
    (3, 'E003', 'Lina Farouk', 'lina.farouk@example.com', 2, 1, 1, 'C1003', 1, 1, 2, 0, '');

INSERT INTO Menu_Pages (PageId, ParentPageId, displayName, path, DisplayOrder) VALUES
    (300, 0, 'Transactions', '#', 1),
    (335, 300, 'CompressedWorkHoursApplication', 'TA_UI_Transactions_CompressedWorkHoursApproval.aspx', 1);

INSERT INTO UserGroup_Rights (UserGroup_Id, PageId, Privilege) VALUES (1, 300, 'viewPrv'), (1, 335, 'viewPrv');

INSERT INTO YearSettings (YearSettings_Id, StartMonth, StartYear, EndMonth, EndYear, FromDate, ToDate, IsActive) VALUES
    (1, 'January', CAST(strftime('%Y', 'now') AS INTEGER), 'December', CAST(strftime('%Y', 'now') AS INTEGER),
     date('now', 'start of year'), date('now', 'start of year', '+1 year', '-1 day'), 1);

INSERT INTO ApprovalSettings (Company_Id, CompressedWorkHours) VALUES (1, 1);

INSERT INTO CompressedWorkHours_Application (CWH_App_Id, Employee_Id, ApplicationDate, FromDate, ToDate, CompressedWorkHour, Reason, Status, IsProcessed) VALUES
    (1, 2, date('now', '-6 days', 'weekday 1'), date('now', '-6 days', 'weekday 1'), date('now', '-6 days', 'weekday 1', '+3 days'), '10', 'Family event on Friday', 'Pending', 0),
    (2, 3, date('now', '-6 days', 'weekday 1', '+1 days'), date('now', '-6 days', 'weekday 1', '+1 days'), date('now', '-6 days', 'weekday 1', '+3 days'), '9.5', 'Course on Friday', 'Forwarded', 0),
    (3, 2, date('now', '-6 days', 'weekday 1', '+2 days'), date('now', '-6 days', 'weekday 1', '+2 days'), date('now', '-6 days', 'weekday 1', '+3 days'), '12', 'Discrepancy Entry', 'Rejected', 0),
    (4, 3, date('now', '-6 days', 'weekday 1'), date('now', '-6 days', 'weekday 1'), date('now', '-6 days', 'weekday 1', '+3 days'), '10', 'Medical appointment', 'Pending', 1),
    (5, 2, date('now', '-13 days', 'weekday 1'), date('now', '-13 days', 'weekday 1'), date('now', '-13 days', 'weekday 1', '+3 days'), '10', 'Travel', 'Pending', 0);
