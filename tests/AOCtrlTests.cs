using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace LANNOTRA.Tests
{
    public class AOCtrlTests
    {
        static readonly byte[] Types0To5 = { 0, 1, 2, 3, 4, 5 };

        [Fact]
        public void OutputReachesModuleAndShowsInBothColumns()
        {
            using (Panel p = new Panel(new ModuleStub("01", 4, 0, Types0To5, 0), "87028C", 0, 0, codes: Types0To5))
            {
                p.Output(1, "5");
                Assert.Equal("+05.000", p.Stub.Output[1]);
                p.Ctrl.UpdateAO();
                Assert.Equal("05.000", p.Get<Label>("AOVal1").Text);
                Assert.Equal("05.000", p.Get<Label>("AOVal1", 1).Text);
            }
        }
    }
}
