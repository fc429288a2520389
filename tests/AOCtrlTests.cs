/*
 * Tests of AOCtrl that drive it through Panel, which connects it over loopback to a ModuleStub.
 * Each test sets the module's fields, builds the panel, then acts through named controls. Calling
 * UpdateAO makes the panel reread the module. The assertions check both what reached the module's
 * arrays and what the labels, boxes and combo boxes show.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LANNOTRA.Tests
{
    public class AOCtrlTests
    {
        /// <summary>
        /// Per-channel type codes shared by several tests. The module's types and the panel's codes
        /// are the same array, so a combo position equals the type code.
        /// </summary>
        static readonly byte[] Types0To5 = { 0, 1, 2, 3, 4, 5 };

        [Fact]
        public void OutputReachesModuleAndShowsInBothColumns()
        {
            // ID 87028C with codes given makes a four-channel panel with per-channel types in
            // engineering format. Type code 0 on channel 1 is the 0~20mA range.
            using (Panel p = new Panel(new ModuleStub("01", 4, 0, Types0To5, 0), "87028C", 0, 0, codes: Types0To5))
            {
                // Text "5" goes out through Write_AO as #011+05.000, and the module keeps
                // "+05.000" for channel 1.
                p.Output(1, "5");
                Assert.Equal("+05.000", p.Stub.Output[1]);
                p.Ctrl.UpdateAO();
                Assert.Equal("05.000", p.Get<Label>("AOVal1").Text);
                // Index 1 is the readback label of the same channel, which shows the same value
                // after UpdateAO.
                Assert.Equal("05.000", p.Get<Label>("AOVal1", 1).Text);
            }
        }

        [Fact]
        public void BuildsPanelForSingleAndPerChannelTypes()
        {
            ModuleStub stub = new ModuleStub("01", 4, 0, new byte[] { 0x32 }, 0);
            stub.Output[2] = "+03.000";
            using (Panel p = new Panel(stub, "7024", 0x32, 0))
            {
                // Without codes the panel has no per-channel type combo boxes.
                Assert.Empty(p.Ctrl.Controls.Find("CT0", false));
                // Building the panel already fills each box from the module's output, so "+03.000"
                // shows as 3.000.
                Assert.Equal("3.000", p.Get<TextBox>("txtAO2").Text);
                p.Ctrl.UpdateAO();
                for (int i = 0; i < 4; i++)
                {
                    Assert.Equal("0~10V", p.Get<Label>("Range" + i).Text);
                    Assert.Equal("V", p.Get<Label>("Unit" + i).Text);
                }
            }

            stub = new ModuleStub("01", 4, 0, Types0To5, 0);
            stub.Slew[2] = 5;
            using (Panel p = new Panel(stub, "87028C", 0, 0, codes: Types0To5))
            {
                // Codes 0 to 5 are listed with two hex digits and the names that gsRangeCode holds
                // at 0x30 to 0x35.
                Assert.Equal(new[] { "[00] 0~20mA", "[01] 4~20mA", "[02] 0~10V", "[03] -10~+10V", "[04] 0~+5V", "[05] -5~+5V" },
                    p.Get<ComboBox>("CT0").Items.Cast<string>());
                Assert.Equal(3, p.Get<ComboBox>("CT3").SelectedIndex);
                ComboBox slew = p.Get<ComboBox>("CS2");
                // Slew names double from 0.0625 V/s at code 1. On a current channel, code 14 gives
                // 0.125 × 2^13 = 1024 mA/s.
                Assert.Equal(15, slew.Items.Count);
                Assert.Equal("0.0625 V/s", slew.Items[1]);
                Assert.Equal(5, slew.SelectedIndex);
                Assert.Equal("1024 mA/s", p.Get<ComboBox>("CS0").Items[14]);
            }
        }

        /// <summary>
        /// Worked cases. In percent format, 12 mA on 4~20mA is (12−4)/16 = 50%, sent as +050.00. In
        /// hex format the ID has no 21 or 22, so FFF goes out as four digits, 0FFF. An engineering
        /// 5 V on 0~10V goes out as 07FF. Empty text sends nothing, leaves +00.000 and raises a
        /// write error report.
        /// </summary>
        [Theory]
        [InlineData(1, 1, true, "12", "+050.00")]
        [InlineData(2, 0, false, "FFF", "0FFF")]
        [InlineData(2, 2, true, "5", "07FF")]
        [InlineData(0, 1, false, "", "+00.000")]
        public void OutputsInEachDataFormat(byte ff, int ch, bool engineer, string text, string sent)
        {
            using (Panel p = new Panel(new ModuleStub("01", 4, ff, Types0To5, 0), "87028C", 0, ff, codes: Types0To5))
            {
                p.Get<CheckBox>("ckAsEngineer").Checked = engineer;
                p.Output(ch, text);
                Assert.Equal(sent, p.Stub.Output[ch]);
                Assert.Equal(text == "", p.Reports.Contains("Write Analog output error"));
            }
        }

        /// <summary>
        /// The position picks from codes. For 7022, position 3 of {0,1,2,4} sends 4. For 87026P,
        /// position 1 sends 0x31, whose unit is mA.
        /// </summary>
        [Theory]
        [InlineData("87028C", new byte[] { 0, 1, 2, 3, 4, 5 }, 2, 4, 4, "V")]
        [InlineData("87024C", new byte[] { 0, 1, 2, 3, 4, 5 }, 2, 1, 1, "mA")]
        [InlineData("7022", new byte[] { 0, 1, 2, 4 }, 2, 3, 4, "V")]
        [InlineData("87026P", new byte[] { 0x30, 0x31, 0x32, 0x33, 0x34, 0x35 }, 0x32, 1, 0x31, "mA")]
        public void SetButtonSetsTypeAndSlew(string id, byte[] codes, byte type, int position, byte sent, string unit)
        {
            using (Panel p = new Panel(new ModuleStub("01", 4, 0, new[] { type }, 0), id, 0, 0, codes: codes))
            {
                p.Get<ComboBox>("CT1").SelectedIndex = position;
                p.Get<ComboBox>("CS1").SelectedIndex = 2;
                p.Get<Button>("TS1").PerformClick();
                Assert.Equal(sent, p.Stub.Type[1]);
                Assert.Equal(2, p.Stub.Slew[1]);
                // After Set, both combo boxes keep the chosen positions.
                Assert.Equal(position, p.Get<ComboBox>("CT1").SelectedIndex);
                Assert.Equal(2, p.Get<ComboBox>("CS1").SelectedIndex);
                Assert.Equal(unit, p.Get<Label>("Unit1").Text);
            }
        }

        [Fact]
        public void ViewsShowOutputPowerOnOrSafeValues()
        {
            ModuleStub stub = new ModuleStub("01", 4, 0, new byte[] { 0x32 }, 0);
            stub.Output[1] = "+07.250";
            stub.PowerOn[1] = "+01.000";
            stub.Safe[1] = "+02.000";
            using (Panel p = new Panel(stub, "7024", 0x32, 0))
            {
                // The three views show power-on, safe and output values in turn. Only the output
                // view enables the two Set buttons.
                string[] views = { "rdoPO", "rdoSA", "rdoAO" };
                string[] shown = { "01.000", "02.000", "07.250" };
                for (int v = 0; v < views.Length; v++)
                {
                    p.Get<RadioButton>(views[v]).Checked = true;
                    p.Ctrl.UpdateAO();
                    Assert.Equal(shown[v], p.Get<Label>("AOVal1").Text);
                    Assert.Equal(shown[v], p.Get<Label>("AOVal1", 1).Text);
                    Assert.Equal(views[v] == "rdoAO", p.Get<Button>("btnSetPowerOn").Enabled);
                    Assert.Equal(views[v] == "rdoAO", p.Get<Button>("btnSetSafeValue").Enabled);
                }
            }

            // A one-channel 7021 sends commands with no channel digit, so the safe value of
            // channel 0 is read.
            stub = new ModuleStub("01", 1, 0, new byte[] { 0x32 }, 0);
            stub.Safe[0] = "+03.000";
            using (Panel p = new Panel(stub, "7021", 0x32, 0))
            {
                p.Get<RadioButton>("rdoSA").Checked = true;
                p.Ctrl.UpdateAO();
                Assert.Equal("03.000", p.Get<Label>("AOVal0").Text);
            }
        }

        [Fact]
        public void SetPowerOnAndSafeValueStoreLastGoodOutputs()
        {
            using (Panel p = new Panel(new ModuleStub("01", 4, 0, new byte[] { 0x32 }, 0), "7024", 0x32, 0))
            {
                p.Output(2, "3.5");
                p.Get<Button>("btnSetPowerOn").PerformClick();
                p.Get<Button>("btnSetSafeValue").PerformClick();
                // Storing keeps each channel's last output: only channel 2 changed, to +03.500,
                // and the others keep their zero.
                string[] stored = { "+00.000", "+00.000", "+03.500", "+00.000" };
                Assert.Equal(stored, p.Stub.PowerOn);
                Assert.Equal(stored, p.Stub.Safe);
            }
        }

        [Fact]
        public void OfflineOutputsStayInPanelAndTypeChangeResetsThem()
        {
            ModuleStub stub = new ModuleStub("01", 4, 0, new byte[] { 0x32 }, 0);
            stub.PowerOn[0] = "+01.500";
            // Offline, the box starts from the power-on value, and Output changes only the panel's
            // labels, not the module.
            using (Panel p = new Panel(stub, "7024", 0x32, 0, offline: true))
            {
                Assert.Equal("1.500", p.Get<TextBox>("txtAO0").Text);
                p.Output(0, "5");
                Assert.Equal("+00.000", stub.Output[0]);
                p.Ctrl.UpdateAO();
                Assert.Equal("05.000", p.Get<Label>("AOVal0").Text);

                // Changing the host type to 0x31, 4~20mA, resets the box to 4.000. It also writes
                // +04.000 as every channel's power-on and safe value.
                p.IO.TT = 0x31;
                p.Ctrl.UpdateAO();
                Assert.Equal("4.000", p.Get<TextBox>("txtAO0").Text);
                Assert.All(stub.PowerOn, v => Assert.Equal("+04.000", v));
                Assert.All(stub.Safe, v => Assert.Equal("+04.000", v));
            }

            // With per-channel types offline, UpdateAO fills the box but leaves the stored
            // power-on value as it was.
            stub = new ModuleStub("01", 4, 0, Types0To5, 0);
            stub.PowerOn[2] = "+01.500";
            using (Panel p = new Panel(stub, "87028C", 0, 0, offline: true, codes: Types0To5))
            {
                p.Ctrl.UpdateAO();
                Assert.Equal("1.500", p.Get<TextBox>("txtAO2").Text);
                Assert.Equal("+01.500", stub.PowerOn[2]);
            }
        }

        [Fact]
        public void FollowsHostTypeAndDataFormat()
        {
            ModuleStub stub = new ModuleStub("01", 4, 0, new byte[] { 0x32 }, 0);
            using (Panel p = new Panel(stub, "7024", 0x32, 0))
            {
                // The range and unit labels follow the host's TT on each UpdateAO.
                p.IO.TT = 0x30;
                p.Ctrl.UpdateAO();
                Assert.Equal("0~20mA", p.Get<Label>("Range0").Text);
                Assert.Equal("mA", p.Get<Label>("Unit0").Text);

                // With FF 2 the box shows the module's hex data as it stands.
                p.IO.FF = 2;
                for (int i = 0; i < 4; i++)
                    stub.Output[i] = "2000";
                p.Ctrl.UpdateAO();
                Assert.Equal("2000", p.Get<TextBox>("txtAO0").Text);
            }
        }

        [Fact]
        public void EngineeringBoxShowsPercentInUnits()
        {
            // FF 1 is percent format. Channel 1 has type 1, 4~20mA, so +050.00 reads 50.000 %.
            // Checking ckAsEngineer shows 4 + 0.5 × 16 = 12.000 mA.
            ModuleStub stub = new ModuleStub("01", 4, 1, Types0To5, 0);
            stub.Output[1] = "+050.00";
            using (Panel p = new Panel(stub, "87028C", 0, 1, codes: Types0To5))
            {
                p.Ctrl.UpdateAO();
                Assert.Equal("%", p.Get<Label>("Unit1").Text);
                Assert.Equal("50.000", p.Get<Label>("AOVal1").Text);
                p.Get<CheckBox>("ckAsEngineer").Checked = true;
                p.Ctrl.UpdateAO();
                Assert.Equal("mA", p.Get<Label>("Unit1").Text);
                Assert.Equal("12.000", p.Get<Label>("AOVal1").Text);
            }
        }

        [Fact]
        public void WiringColumnFollowsOpenWireBits()
        {
            // OpenWire 0x04 sets bit 2 only, so channel 2 shows red and the others white until the
            // bit clears.
            using (Panel p = new Panel(new ModuleStub("01", 4, 0, Types0To5, 0x04), "87028C", 0, 0, codes: Types0To5))
            {
                p.Ctrl.UpdateAO();
                Assert.Equal(Color.Red, p.Get<Label>("Wire2").BackColor);
                Assert.Equal(Color.White, p.Get<Label>("Wire0").BackColor);
                p.Stub.OpenWire = 0;
                p.Ctrl.UpdateAO();
                Assert.Equal(Color.White, p.Get<Label>("Wire2").BackColor);
            }
        }
    }
}
