-- Main database (SQLite standing in for SQL Server): system settings, one row a system
create table SYS_INI (
    INI_SYSTYPE varchar(10) not null primary key,   -- 系統代碼
    INI_SYSNAME nvarchar(50),                       -- 系統名稱
    INI_TIMEOUT int,
    INI_USED char(1),                               -- Y/N (App_Data/Choices.tsv YesOrNo)
    INI_LINK nvarchar(200),
    INI_UPDDATE datetime,
    INI_UPDUSER varchar(20)
);
