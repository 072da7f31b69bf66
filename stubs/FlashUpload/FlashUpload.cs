// Stand-in for the Flash-based FlashUpload control (not to be had): the properties that the upload page
// sets, rendered as a file input and a script. The chosen files go to UploadPage, one multipart/form-data
// POST each, and then the OnUploadComplete script runs. The size limits are taken but not enforced
// (the page sets 0, no limit).
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace FlashUpload
{
    public class FlashUpload : Control
    {
        public string UploadPage { get; set; }
        public string OnUploadComplete { get; set; }
        public string FileTypeDescription { get; set; }
        public string FileTypes { get; set; }
        public long UploadFileSizeLimit { get; set; }
        public long TotalUploadSizeLimit { get; set; }

        const string Script =
            "function flashUploadSend(input, url, done) {\n" +
            "    var files = input.files, i = 0;\n" +
            "    function next() {\n" +
            "        if (i == files.length) { input.value = ''; done(); return; }\n" +
            "        var file = files[i++], data = new FormData(), xhr = new XMLHttpRequest();\n" +
            "        data.append('Filedata', file, file.name);\n" +
            "        xhr.open('POST', url);\n" +
            "        xhr.onloadend = function () { if (xhr.status != 200) alert(file.name + ': ' + xhr.status); next(); };\n" +
            "        xhr.send(data);\n" +
            "    }\n" +
            "    next();\n" +
            "}\n";

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.RegisterClientScriptBlock(typeof(FlashUpload), "send", Script, true);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // "*.gif; *.png, *.jpg" -> ".gif,.png,.jpg"
            var accept = new List<string>();
            foreach (string type in (FileTypes ?? "").Split(';', ','))
                if (type.Trim().TrimStart('*') != "")
                    accept.Add(type.Trim().TrimStart('*'));
            string onchange = "flashUploadSend(this, '" + HttpUtility.JavaScriptStringEncode(UploadPage)
                + "', function () { " + OnUploadComplete + "; });";
            writer.Write("<input type=\"file\" id=\"" + ClientID + "\" multiple=\"multiple\" accept=\""
                + HttpUtility.HtmlAttributeEncode(string.Join(",", accept)) + "\" title=\""
                + HttpUtility.HtmlAttributeEncode(FileTypeDescription) + "\" onchange=\""
                + HttpUtility.HtmlAttributeEncode(onchange) + "\" />");
        }
    }
}
