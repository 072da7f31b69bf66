// Stand-in for OWASP ESAPI for .NET (not served on NuGet): only the HtmlCodec.Encode that the pages call,
// handing on to the framework's HTML encoding.
namespace Owasp.Esapi.Codecs
{
    public class HtmlCodec
    {
        public string Encode(string input)
        {
            return System.Web.HttpUtility.HtmlEncode(input);
        }
    }
}
