-- System database (MariaDB standing in for SQL Server): group permissions and modules
create database sysdb;
use sysdb;

create table SYS_AUTH (
    AUTH_SYSTYPE varchar(10) not null,     -- 系統代碼
    AUTH_GRP varchar(20) not null,         -- 群組代碼
    AUTH_AUTH_ID varchar(20) not null,     -- 權限代號(模組代號)
    AUTH_OPE_LVL varchar(5) not null,      -- 作業層級
    AUTH_NAME nvarchar(100),
    primary key (AUTH_SYSTYPE, AUTH_GRP, AUTH_AUTH_ID, AUTH_OPE_LVL)
);

create table SYS_MOD (
    MOD_ID varchar(20) not null primary key,
    MOD_NAME nvarchar(100)
);

delimiter //
-- P_SYS_AUTH: the permissions of a system type and group whose operation level is P_TYPE
create procedure SP_SYS_AUTH_PRI(in P_STEP varchar(20), in P_SYSTYPE varchar(10), in P_GRP varchar(20), in P_TYPE varchar(5))
begin
    if P_STEP = 'P_SYS_AUTH' then
        select AUTH_SYSTYPE, AUTH_GRP, AUTH_AUTH_ID, AUTH_OPE_LVL, AUTH_NAME, MOD_NAME
        from SYS_AUTH left join SYS_MOD on MOD_ID = AUTH_AUTH_ID
        where AUTH_SYSTYPE = P_SYSTYPE and AUTH_GRP = P_GRP and AUTH_OPE_LVL = P_TYPE;
    end if;
end //
delimiter ;
