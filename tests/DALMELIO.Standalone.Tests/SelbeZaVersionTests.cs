using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CAShareSignService;
using SelbeZa;
using Xunit;

namespace DALMELIO.Standalone.Tests
{
    /// <summary>
    /// 039: ReadXml keeps the version in the static MainForm.m_version, apart from the sign parameters; the
    /// request SignService sends must still carry it. Same collection as SelbeZaTests: both set SelbeZa's statics.
    /// </summary>
    [Collection("SelbeZa")]
    public class SelbeZaVersionTests
    {
        [Fact]
        public async Task Sign_request_carries_the_version_read_from_the_xml()
        {
            string xml = Path.GetTempFileName();
            File.WriteAllText(xml, "<sign actionType=\"0\" version=\"3.2\" awaitingSignatureFileName=\"bid.pdf\" />");
            using (var server = new SignSocketServer(0))
            {
                try
                {
                    var form = (MainForm)FormatterServices.GetUninitializedObject(typeof(MainForm));
                    FieldInfo field = typeof(MainForm).GetField("m_GALMEVANBuildParam", BindingFlags.NonPublic | BindingFlags.Instance);
                    field.SetValue(form, new GALMEVANBuildParam());
                    Assert.True(form.ReadXml(xml));
                    SignService.ServiceUrl = server.Url;

                    await SignService.WebSocket((GALMEVANBuildParam)field.GetValue(form));

                    Assert.Contains("\"version\":\"3.2\"", Assert.Single(server.Requests));
                }
                finally { File.Delete(xml); }
            }
        }
    }
}
