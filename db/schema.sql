-- Schema of the time-and-attendance database (SQLite), as far as the compressed work hours sanction page uses it.

-- Pages of the installed licence. It ships empty: the project installs no licence.
CREATE TABLE License_Pages (
    PageId INTEGER PRIMARY KEY
);

-- The organisation: a company (ParentLevelID 0) and the levels under it.
CREATE TABLE Org_Levels (
    LevelID INTEGER PRIMARY KEY,
    ParentLevelID INTEGER NOT NULL DEFAULT 0,
    LevelName TEXT NOT NULL
);

CREATE TABLE UserGroups (
    UserGroup_Id INTEGER PRIMARY KEY,
    UserGroupName TEXT NOT NULL
);

CREATE TABLE Employees (
    Employee_Id INTEGER PRIMARY KEY,
    Employee_Code_Id TEXT NOT NULL UNIQUE,
    Employee_Name TEXT NOT NULL,
    EmailId TEXT,
    LevelID INTEGER REFERENCES Org_Levels (LevelID),
    Category INTEGER NOT NULL DEFAULT 0,
    Type INTEGER NOT NULL DEFAULT 0,
    SwipeCard TEXT,
    ReportingTo INTEGER REFERENCES Employees (Employee_Id),
    SanctionAuthority INTEGER REFERENCES Employees (Employee_Id),
    UserGroup_Id INTEGER REFERENCES UserGroups (UserGroup_Id),
    HasSpecialRights INTEGER NOT NULL DEFAULT 0,
    LevelRights TEXT
);

-- Menu entries; IsReport marks the reports listed under a report sub-menu (ParentPageId).
-- Editions lists the demo editions (Standard, Express) that show the entry.
CREATE TABLE Menu_Pages (
    PageId INTEGER PRIMARY KEY,
    ParentPageId INTEGER NOT NULL DEFAULT 0,
    displayName TEXT NOT NULL,
    path TEXT NOT NULL DEFAULT '',
    DisplayOrder INTEGER NOT NULL DEFAULT 0,
    IsReport INTEGER NOT NULL DEFAULT 0,
    Editions TEXT NOT NULL DEFAULT 'Standard,Express'
);

-- A user group's privileges (viewPrv, ...) on a page.
CREATE TABLE UserGroup_Rights (
    UserGroup_Id INTEGER NOT NULL REFERENCES UserGroups (UserGroup_Id),
    PageId INTEGER NOT NULL,
    Privilege TEXT NOT NULL,
    PRIMARY KEY (UserGroup_Id, PageId, Privilege)
);

CREATE TABLE YearSettings (
    YearSettings_Id INTEGER PRIMARY KEY,
    StartMonth TEXT NOT NULL,
    StartYear INTEGER NOT NULL,
    EndMonth TEXT NOT NULL,
    EndYear INTEGER NOT NULL,
    FromDate TEXT NOT NULL,
    ToDate TEXT NOT NULL,
    IsActive INTEGER NOT NULL DEFAULT 0
);

-- Whether a company's applications of each module need approval.
CREATE TABLE ApprovalSettings (
    Company_Id INTEGER PRIMARY KEY REFERENCES Org_Levels (LevelID),
    CompressedWorkHours BOOLEAN NOT NULL
);

-- Dates are kept as yyyy-MM-dd text.
CREATE TABLE CompressedWorkHours_Application (
    CWH_App_Id INTEGER PRIMARY KEY,
    Employee_Id INTEGER NOT NULL REFERENCES Employees (Employee_Id),
    ApplicationDate TEXT NOT NULL,
    FromDate TEXT NOT NULL,
    ToDate TEXT NOT NULL,
    CompressedWorkHour TEXT NOT NULL,
    Reason TEXT,
    Status TEXT NOT NULL DEFAULT 'Pending',
    Remarks TEXT,
    SanctionedBy INTEGER REFERENCES Employees (Employee_Id),
    SanctionedDate TEXT,
    IsProcessed INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE Email_Scripts (
    ScriptName TEXT PRIMARY KEY,
    ScriptText TEXT NOT NULL
);

INSERT INTO Email_Scripts (ScriptName, ScriptText) VALUES ('CompressedWorkHoursApproval',
'<html><body dir="<<ltr_rtl>>"><h3><<lblCompressedWorkHoursSanctionForm>></h3><table>
<tr><td><<lblemployeeid>></td><td><<employeeid>></td></tr>
<tr><td><<lblemployeename>></td><td><<employeename>></td></tr>
<tr><td><<lblapplicationdate>></td><td><<applicationdate>></td></tr>
<tr><td><<lblCompressedWorkHours>></td><td><<CompressedWorkHours>></td></tr>
<tr><td><<lblScheduleStartDate>></td><td><<ScheduleStartDate>></td></tr>
<tr><td><<lblScheduleEndDate>></td><td><<ScheduleEndDate>></td></tr>
<tr><td><<lblreason>></td><td><<reason>></td></tr>
<tr><td><<lblStatus>></td><td><<Status>></td></tr>
</table><p><a href="<<LinkData>>"><<LinkData>></a></p></body></html>');

INSERT INTO Email_Scripts (ScriptName, ScriptText) VALUES ('CompressedWorkHoursApprovalStatus',
'<html><body dir="<<ltr_rtl>>"><h3><<lblCompressedWorkHoursSanctionForm>></h3><table>
<tr><td><<lblemployeeid>></td><td><<employeeid>></td></tr>
<tr><td><<lblemployeename>></td><td><<employeename>></td></tr>
<tr><td><<lblapplicationdate>></td><td><<applicationdate>></td></tr>
<tr><td><<lblCompressedWorkHours>></td><td><<CompressedWorkHours>></td></tr>
<tr><td><<lblScheduleStartDate>></td><td><<ScheduleStartDate>></td></tr>
<tr><td><<lblScheduleEndDate>></td><td><<ScheduleEndDate>></td></tr>
<tr><td><<lblreason>></td><td><<reason>></td></tr>
<tr><td><<lblStatus>></td><td><<Status>></td></tr>
<tr><td><<lblRemark>></td><td><<Remark>></td></tr>
</table></body></html>');
