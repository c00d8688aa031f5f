using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using CAShareSignService;
using SelbeZa;
using Xunit;

namespace DALMELIO.Standalone.Tests
{
    /// <summary>
    /// 039: MainForm is made without its constructor (Mono's WinForms needs an X display to create a
    /// Form); ReadXml and the sign request run as Program and MainForm_Shown run them.
    /// </summary>
    [Collection("SelbeZa")]
    public class SelbeZaTests
    {
        /// <summary>
        /// The private field is found by name. If it is renamed, GetField returns null and every
        /// test here fails at SetValue.
        /// </summary>
        static readonly FieldInfo ParamField = typeof(MainForm).GetField("m_GALMEVANBuildParam", BindingFlags.NonPublic | BindingFlags.Instance);

        static MainForm NewForm()
        {
            // GetUninitializedObject runs no constructor or field initializer, so the parameter
            // object is set by hand before ReadXml.
            var form = (MainForm)FormatterServices.GetUninitializedObject(typeof(MainForm));
            ParamField.SetValue(form, new GALMEVANBuildParam());
            return form;
        }

        static string WriteXml(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Full sets every attribute the assertions below read back.
        /// </summary>
        const string Full = "<sign tradingSystemCode=\"T001\" clientId=\"c1\" clientSecret=\"s1\" signatureSecret=\"k1\" " +
                            "callbackRequestUrl=\"http://127.0.0.1:9/cb\" actionType=\"0\" version=\"2.1\" " +
                            "awaitingSignatureFilePath=\"in\" awaitingSignatureFileName=\"bid.pdf\" " +
                            "signatureFileSavePath=\"out\" signatureFileName=\"bid_signed.pdf\" />";

        [Fact]
        public void ReadXml_reads_a_full_file_and_refuses_a_broken_one()
        {
            // broken is cut off before the tag closes, so it is not well-formed XML.
            string full = WriteXml(Full), broken = WriteXml("<sign actionType=\"0\"");
            try
            {
                var form = NewForm();
                Assert.True(form.ReadXml(full));
                var p = (GALMEVANBuildParam)ParamField.GetValue(form);
                Assert.Equal("T001", p.m_caShareComponentConfig.tradingSystemCode);
                Assert.Equal("k1", p.m_caShareComponentConfig.signatureSecret);
                Assert.Equal("http://127.0.0.1:9/cb", p.m_tradingSystemConfig.callbackRequestUrl);
                Assert.Equal("bid.pdf", p.m_document.awaitingSignatureFileName);
                Assert.Equal("bid_signed.pdf", p.m_document.signatureFileName);
                Assert.Equal("0", form.m_actionType);
                // m_version is static: it is shared by every form and by SelbeZaVersionTests,
                // hence the shared collection.
                Assert.Equal("2.1", MainForm.m_version);

                var other = NewForm();
                Assert.False(other.ReadXml(broken));
                // The ?? lets this pass whether a failed read leaves the action type null or
                // empty.
                Assert.Equal("", other.m_actionType ?? "");
                // A path that does not exist gives false, not an exception.
                Assert.False(NewForm().ReadXml(full + ".missing"));
            }
            finally { File.Delete(full); File.Delete(broken); }
        }

        [Fact]
        public void Sign_request_reaches_the_signing_service()
        {
            string full = WriteXml(Full);
            using (var server = new SignSocketServer(0))
            {
                try
                {
                    var form = NewForm();
                    Assert.True(form.ReadXml(full));
                    // ServiceUrl is static and is pointed at this test's local server.
                    SignService.ServiceUrl = server.Url;

                    // Blocks on the task. Exactly one request must reach the server.
                    string answer = SignService.WebSocket((GALMEVANBuildParam)ParamField.GetValue(form)).Result;

                    Assert.NotNull(answer);
                    string request = Assert.Single(server.Requests);
                    Assert.Contains("\"awaitingSignatureFileName\":\"bid.pdf\"", request);
                    Assert.Contains("\"tradingSystemCode\":\"T001\"", request);
                }
                finally { File.Delete(full); }
            }
        }
    }
}
