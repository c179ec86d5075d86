-- The tables and columns that the report queries read. Dates are text yyyy-MM-dd, Yes/No columns
-- 0/1, codes text. Make the database with: sqlite3 SmartCancer.db < SmartCancer.sql
CREATE TABLE [Zone] (ID INTEGER PRIMARY KEY, ZoneName TEXT);
CREATE TABLE Aimag (Code TEXT PRIMARY KEY, AimagNer TEXT, ZoneID INTEGER REFERENCES [Zone](ID));
CREATE TABLE ParentGroup (ID INTEGER PRIMARY KEY, GroupName TEXT);
CREATE TABLE IcdGroup1 (ID INTEGER PRIMARY KEY, GroupName TEXT, ParentID INTEGER REFERENCES ParentGroup(ID));
CREATE TABLE Morphology (ID INTEGER PRIMARY KEY, Code TEXT, GroupID INTEGER REFERENCES IcdGroup1(ID));
CREATE TABLE AM5 (
    ID INTEGER PRIMARY KEY, RegisterID TEXT, ICDCode TEXT, AddrAimag TEXT, AddrSum TEXT, Gender TEXT,
    Birthdate TEXT, OnoshDate TEXT, MedeelsenOgnoo TEXT, isAM5 INTEGER, IsLost INTEGER, LostDate TEXT,
    T TEXT, EmnelzuinUeShatID TEXT, HiigdsenEmchilgeeID TEXT, ShinjilgeeBaUndeslel TEXT);
CREATE TABLE AM7 (
    ID INTEGER PRIMARY KEY, RegisterID TEXT, ICD TEXT, GerchilsenOgnoo TEXT, NasBarsanOgnoo TEXT, OtherOnosh TEXT);
CREATE TABLE ToInfo (
    ID INTEGER PRIMARY KEY, RegisterID TEXT, FromAimag TEXT, FromSum TEXT, ToAimag TEXT, ToSum TEXT,
    ToDate TEXT, ComingFlag INTEGER);
