<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Default.aspx.cs" Inherits="_Default" %>
<%@ Register Assembly="FlashUpload" Namespace="FlashUpload" TagPrefix="FlashUpload" %>

<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd">

<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>Upload tep</title>
    <script language="javascript">
        function BackToFileManager()
        {
            document.location.href = "../admin/fileUpload.aspx?du=<%= HttpUtility.JavaScriptStringEncode(Request.QueryString.Get("du")) %>";
        }
    </script>
</head>
<body onunload="if (opener) opener.document.location.reload();">
<br /><b>
<% if (Request.QueryString.Get("du") != "100") { %>
    <a href="javascript:BackToFileManager();" style="text-decoration:none;"><< Quay lại</a>
<% } %>
    &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;Chọn (nhiều) tệp cần upload bằng nút Add Files</b>

    <form id="form1" runat="server">
    <div>
        <FlashUpload:FlashUpload ID="flashUpload" runat="server" UploadPage="Upload.axd" OnUploadComplete="UploadComplete()" FileTypeDescription="Images" FileTypes="*.gif; *.png; *.jpg; *.jpeg, *.bmp" UploadFileSizeLimit="0" TotalUploadSizeLimit="0" />
        <asp:LinkButton ID="LinkButton1" runat="server" OnClick="LinkButton1_Click"></asp:LinkButton>
    </div>
    </form>
</body></html>
