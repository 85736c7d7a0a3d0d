<%@ Page Language="C#" Inherits="Modules_System_mnt_System_mnt_04" %>
<!DOCTYPE html>
<html>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
