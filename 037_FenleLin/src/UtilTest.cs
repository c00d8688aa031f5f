/*
 * Holds three switches, all true by default, that choose which sections of TestAll.Main1 run.
 */
namespace FenleLin
{
    public class UtilTest
    {
        public bool HashTest = true;
        public bool SymKeyTest = true;
        public bool AsymKeyTest = true;
        public UtilTest() { }
        public UtilTest(bool HashTest, bool SymKeyTest, bool AsymKeyTest)
        {
            this.HashTest = HashTest;
            this.SymKeyTest = SymKeyTest;
            this.AsymKeyTest = AsymKeyTest;
        }
    }
}
