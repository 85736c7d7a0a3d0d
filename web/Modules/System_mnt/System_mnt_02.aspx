<%@ Page Language="C#" Inherits="Modules_System_mnt_System_mnt_02" %>
<!DOCTYPE html>
<html>
<body>
    <div id="System_mnt_02" runat="server"></div>
    <div id="divINI_USED" runat="server"></div>
</body>
</html>
