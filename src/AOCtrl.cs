    /*
     * Builds a Windows Forms panel with one row of widgets for each analog output channel of the
     * module behind gIO, and drives that module's output, readback, power-on, safe-value and
     * per-channel type/slew commands through AOProtocol. The constructor lays out the rows, reads
     * channel type codes and fills the entry boxes. After that, a host calls UpdateAO on a timer:
     * it follows changes in the data format (gIO.FF) and the type codes, refreshes the columns for
     * the chosen view, and returns the current codes. Row buttons go to AOButtonHandler, which
     * turns the typed text into the float or raw value the current format needs and calls WriteAO.
     * Offline, writes and reads of the output go to the offlineAO arrays instead of the device.
     * Conversions between raw counts, percent and engineering units are chosen by type code modulo
     * 48 and by substrings of the module ID.
     */
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

     namespace LANNOTRA
     {
        public class AOCtrl : UserControl
        {
            /// <summary>
            /// The I/O link whose module (ID, channel counts, firmware), FF format bits, TT type
            /// code and useProtocol drive nearly every branch here. It must be assigned before
            /// anything reads ID or AOCh.
            /// </summary>
            CIO gIO=null;
            /// <summary>
            /// When true, WriteAO, ReadAO, ReadLastAO and GetWiring use the offline arrays instead
            /// of the device. The power-on, safe-value and type/slew calls still go to AOProtocol.
            /// </summary>
            bool OffLineFlag;
            /// <summary>
            /// Filled from the executing assembly's name and version in the constructor.
            /// </summary>
            public string assemName = string.Empty;
            public string assemVer = string.Empty;
            public string protoVer = string.Empty;
            /// <summary>
            /// True when each channel carries its own type code, read and set per channel. False
            /// when gIO.TT applies to every channel.
            /// </summary>
            bool ifMultiTypeCode = false;
            /// <summary>
            /// In multi mode these hold one code per channel; otherwise one slot that mirrors
            /// gIO.TT. preChTypeCode holds the codes last acted on, and UpdateAO compares the two
            /// arrays to detect a change.
            /// </summary>
            byte[] useChTypeCode;
            byte[] preChTypeCode;
            bool actived = false;
            byte[] supportChannelTypeCode;
            /// <summary>
            /// The low two bits of gIO.FF, so 0 to 3. The branches below treat 0 as float, 1 as
            /// percent and 2 as hex. preDataFormat is the value UpdateAO last handled.
            /// </summary>
            byte useDataFormat;
            byte preDataFormat;
            /// <summary>
            /// Checkbox state seen at the last UpdateAO. When it differs from the box, UpdateAO
            /// copies the shown values into the entry boxes.
            /// </summary>
            bool showAsEngineer = false;
            /// <summary>
            /// Per-channel control arrays indexed by channel and filled by InitAO. lbWire is filled
            /// only for IDs with 28 or 24C, lbRange only in single mode, and the type/slew combos
            /// and Set buttons only for IDs with 28, 22, 26 or 24C. Other slots stay null.
            /// </summary>
            Label[] lbCH;
            Label[] lbAOVal;
            Label[] lbWire;
            Label[] lbAOReadBack;
            Label[] lbUnit;
            Label[] lbRange;
            TextBox[] txtOutput;
            Button[] btnAO;
            /// <summary>
            /// Last values that WriteAO wrote successfully. SetPowerOnValue and SetSafeValue send
            /// these, not the text in the boxes.
            /// </summary>
            float[] realAO;
            short[] realAOHex;
            /// <summary>
            /// Output state used in offline mode: WriteAO stores here, the offline reads return
            /// these, and GetInitOutput refills them from whatever it reads.
            /// </summary>
            float[] offlineAO;
            short[] offlineAOHex;
            bool changeFlag = false;
            /// <summary>
            /// View code seen at the last UpdateAO: 0 for AO, 1 for power-on, 2 for safe value.
            /// </summary>
            int selectUpdateIndex=0;
            ComboBox[] cboChType;
            ComboBox[] cboChSlew;
            Button[] btnTypeSlew;

            private System.ComponentModel.IContainer components = null;
            private Label lbWireStatus;
            private Label lbReadBack;
            private Label lbAO;
            private RadioButton rdoSA;
            private RadioButton rdoPO;
            private RadioButton rdoAO;
            private Button btnSetSafeValue;
            private Button btnSetPowerOn;
            private CheckBox ckAsEngineer;

            public AOCtrl(CIO io, bool ifOffline, bool ifMulti, byte[] supportChTypeCode)
            {
                // The assembly's name and version go into the public fields.
                System.Reflection.AssemblyName an = System.Reflection.Assembly.GetExecutingAssembly().GetName();
                assemName = an.Name;
                assemVer = an.Version.ToString();

                // Must run first, because InitAO moves or hides the header labels and radio
                // buttons created here.
                InitializeComponent();

                // gIO must be set before InitAO, because ID and AOCh read through it.
                // ifMultiTypeCode is set just before InitAO for the same reason: it decides
                // whether range labels are built.
                gIO = io;
                // Only the low two bits count, e.g. FF 0x06 gives 2 (hex). The starting format is
                // recorded as already handled.
                useDataFormat = (byte)(gIO.FF & 3);
                preDataFormat = useDataFormat;
                OffLineFlag = ifOffline;
                ifMultiTypeCode = ifMulti;
                InitAO(gIO.module.aoCh);
                supportChannelTypeCode = supportChTypeCode;

                // The arrays are allocated before GetTypeSlew, which writes useChTypeCode[i].
                // InitChTypeCode fills the type combos first so that GetTypeSlew can select the
                // matching item. This relies on the combos that InitAO creates only for IDs
                // containing 28, 22, 26 or 24C.
                if (ifMulti)
                {
                    useChTypeCode = new byte[AOCh];
                    preChTypeCode = new byte[AOCh];
                    InitChTypeCode(supportChTypeCode);
                    for (short i = 0; i < gIO.module.aoCh; i++)
                        GetTypeSlew(i);
                    // Seeded from the codes just read, as slot 0 is from gIO.TT below, so that the
                    // first UpdateAO sees no change.
                    Array.Copy(useChTypeCode, preChTypeCode, AOCh);
                }
                else
                {
                    // In single mode there is one slot, seeded with gIO.TT. UpdateAO copies gIO.TT
                    // into the use slot, so its first call sees a change only if TT has moved
                    // since construction.
                    useChTypeCode = new byte[1];
                    preChTypeCode = new byte[1];
                    preChTypeCode[0] = gIO.TT;
                }

                // Offline, the entry boxes start from the power-on values (action 1); online, from
                // the last written output (action 0). Either way the offline arrays are refilled
                // with the values read.
                if (OffLineFlag)
                    GetInitOutput(1);
                else
                    GetInitOutput(0);

                actived = true;
            }

            #region service

            /// <summary>
            /// Each item reads "[" + two hex digits + "] " + range name. GetTypeSlew parses
            /// characters 1–2 back as hex to find a channel's code, so this prefix format must be
            /// kept. Codes below 48 are looked up at code+48, so 0x01 and 0x31 show the same name.
            /// </summary>
            void InitChTypeCode(byte[] supportTypeCode)
            {
                for (int i = 0; i < gIO.module.aoCh; i++)
                {
                    cboChType[i].Items.Clear();
                    for (int j = 0; j < supportTypeCode.Length; j++)
                    {
                        if (supportTypeCode[j] < 48)
                            cboChType[i].Items.Add("[" + Utility.Hex(supportTypeCode[j], 2) + "] " + Var.gsRangeCode[supportTypeCode[j] + 48]);
                        else
                            cboChType[i].Items.Add("[" + Utility.Hex(supportTypeCode[j], 2) + "] " + Var.gsRangeCode[supportTypeCode[j]]);
                    }
                }
            }

            /// <summary>
            /// Lays out each row left to right. xlength is the running x position and rows sit at y
            /// = 30 + i*ylength. Any exception is reported and leaves the arrays partly filled.
            /// </summary>
            void InitAO(short aoCh)
            {
                try
                {
                    int ylength = 40;
                    int xlength = 20;

                    lbCH = new Label[aoCh];
                    txtOutput = new TextBox[aoCh];
                    btnAO = new Button[aoCh];
                    lbWire = new Label[aoCh];
                    lbAOVal = new Label[aoCh];
                    lbAOReadBack = new Label[aoCh];
                    lbUnit = new Label[aoCh];
                    lbRange = new Label[aoCh];
                    cboChType = new ComboBox[aoCh];
                    cboChSlew = new ComboBox[aoCh];
                    btnTypeSlew = new Button[aoCh];

                    // Row pitch is 25 px for IDs that get the type/slew combos and 40 px
                    // otherwise, e.g. channel 3 at pitch 25 sits at y = 105.
                    if (ID.IndexOf("28") >= 0 || ID.IndexOf("22") >= 0 || ID.IndexOf("26") >= 0 || ID.IndexOf("24C")>=0)
                        ylength = 25;
                    else
                        ylength = 40;

                    realAO = new float[aoCh];
                    realAOHex = new short[aoCh];
                    offlineAO = new float[aoCh];
                    offlineAOHex = new short[aoCh];
                    for (int i = 0; i < aoCh; i++)
                    {
                        // Each row restarts at x = 5, so every row places its columns at the same
                        // x positions.
                        xlength = 5;
                        lbCH[i] = new Label();
                        lbCH[i].Width = 35;
                        lbCH[i].Height = 18;
                        lbCH[i].Name = "CH" + i.ToString();
                        lbCH[i].Text = "CH:" + i.ToString();
                        lbCH[i].Location = new Point(xlength, 30 + i * ylength);
                        this.Controls.Add(lbCH[i]);
                        xlength = xlength + lbCH[i].Width + 2;

                        // The type combo, slew combo and Set button exist only for these IDs. The
                        // Set button's "TS" name prefix routes its click in AOButtonHandler.
                        if (ID.IndexOf("28") >= 0 || ID.IndexOf("22") >= 0 || ID.IndexOf("26") >= 0 || ID.IndexOf("24C") >= 0)
                        {
                            cboChType[i] = new ComboBox();
                            cboChType[i].Width = 100;
                            cboChType[i].Height = 20;
                            cboChType[i].Name = "CT" + i.ToString();
                            cboChType[i].Location = new Point(xlength, 30 + i * ylength);
                            this.Controls.Add(cboChType[i]);
                            xlength = xlength + cboChType[i].Width + 2;

                            cboChSlew[i] = new ComboBox();
                            cboChSlew[i].Width = 95;
                            cboChSlew[i].Height = 20;
                            cboChSlew[i].Name = "CS" + i.ToString();
                            cboChSlew[i].Location = new Point(xlength, 30 + i * ylength);
                            this.Controls.Add(cboChSlew[i]);
                            xlength = xlength + cboChSlew[i].Width + 2;

                            btnTypeSlew[i] = new Button();
                            btnTypeSlew[i].Width = 40;
                            btnTypeSlew[i].Height = 20;
                            btnTypeSlew[i].Name = "TS" + i.ToString();
                            btnTypeSlew[i].Text = "Set";
                            btnTypeSlew[i].Location = new Point(xlength, 30 + i * ylength);
                            this.Controls.Add(btnTypeSlew[i]);
                            xlength = xlength + btnTypeSlew[i].Width + 5;

                            btnTypeSlew[i].Click += new EventHandler(AOButtonHandler);
                        }

                        // The name "AO" + index is what AOButtonHandler reads: the prefix picks
                        // the action and the final character gives the channel.
                        btnAO[i] = new Button();
                        btnAO[i].Width = 50;
                        btnAO[i].Height = 20;
                        btnAO[i].Name = "AO" + i.ToString();
                        btnAO[i].Text = "Output";
                        btnAO[i].Location = new Point(xlength, 30 + i * ylength);
                        this.Controls.Add(btnAO[i]);

                        // The entry box starts flush against the Output button, with no gap.
                        xlength+=btnAO[i].Width;

                        txtOutput[i] = new TextBox();
                        txtOutput[i].Width = 50;
                        txtOutput[i].Height = 20;
                        txtOutput[i].Name = "txtAO" + i.ToString();
                        txtOutput[i].Text = "0";
                        txtOutput[i].Location = new Point(xlength, 30 + i * ylength);
                        this.Controls.Add(txtOutput[i]);
                        xlength = xlength + txtOutput[i].Width + 5;

                        // The range label is made only in single mode. In multi mode the type
                        // combo's item text already names the range, and UpdateUnit writes lbRange
                        // only in single mode.
                        if(!ifMultiTypeCode)
                        {
                            lbRange[i] = new Label();
                            lbRange[i].Width = 70;
                            lbRange[i].Height = 20;
                            lbRange[i].Name = "Range" + i.ToString();
                            lbRange[i].Text = "0";
                            lbRange[i].Location = new Point(xlength, 30 + i * ylength);
                            this.Controls.Add(lbRange[i]);

                            xlength+=lbRange[i].Width;
                        }

                        // The wiring column exists only for IDs with 28 or 24C, and its header is
                        // moved over it; otherwise the header is hidden. UpdateAO uses the same ID
                        // test before touching lbWire.
                        if (ID.IndexOf("28") >= 0 || ID.IndexOf("24C") >= 0)
                        {
                            lbWireStatus.Left = xlength-5;
                            lbWire[i] = new Label();
                            lbWire[i].Width = 45;
                            lbWire[i].Height = 18;
                            lbWire[i].Name = "Wire" + i.ToString();
                            lbWire[i].Text = "Open";
                            lbWire[i].BackColor = Color.White;
                            lbWire[i].Location = new Point(xlength, 30 + i * ylength);
                            this.Controls.Add(lbWire[i]);
                            xlength = xlength + lbWire[i].Width + 5;
                        }
                        else
                            lbWireStatus.Visible = false;

                        // The column headers are re-aligned on every row. Because every row
                        // produces the same x values, the final position matches the columns.
                        lbAO.Left = xlength - 5;
                        lbAOVal[i] = new Label();
                        lbAOVal[i].Width = 65;
                        lbAOVal[i].Height = 18;
                        lbAOVal[i].Name = "AOVal" + i.ToString();
                        lbAOVal[i].Text = "0";
                        lbAOVal[i].BackColor = Color.White;
                        lbAOVal[i].Location = new Point(xlength, 30 + i * ylength);
                        this.Controls.Add(lbAOVal[i]);
                        xlength = xlength + lbAOVal[i].Width + 5;

                        lbReadBack.Left = xlength;
                        lbAOReadBack[i] = new Label();
                        lbAOReadBack[i].Width = 65;
                        lbAOReadBack[i].Height = 18;
                        lbAOReadBack[i].Name = "AOVal" + i.ToString();
                        lbAOReadBack[i].Text = "0";
                        lbAOReadBack[i].BackColor = Color.Yellow;
                        lbAOReadBack[i].Location = new Point(xlength, 30 + i * ylength);
                        this.Controls.Add(lbAOReadBack[i]);
                        xlength = xlength + lbAOReadBack[i].Width + 5;

                        // The unit label ends the row, so xlength is not advanced. In multi mode
                        // the control's width is taken from this label's right edge.
                        lbUnit[i] = new Label();
                        lbUnit[i].Width = 80;
                        lbUnit[i].Height = 18;
                        lbUnit[i].Name = "Unit" + i.ToString();
                        lbUnit[i].Text = "0";
                        lbUnit[i].Location = new Point(xlength, 30 + i * ylength);
                        this.Controls.Add(lbUnit[i]);

                        btnAO[i].Click += new EventHandler(AOButtonHandler);

                        // For these IDs the power-on radio is hidden. The AO radio moves up to the
                        // power-on button's row, and the safe-value button and radio move directly
                        // below it. Repeating this per row gives the same result.
                        if (ID.IndexOf("21") >= 0 || ID.IndexOf("22") >= 0 || ID=="87026")
                        {
                            rdoAO.Top = btnSetPowerOn.Top;
                            btnSetSafeValue.Top = btnSetPowerOn.Top + btnSetPowerOn.Height;
                            rdoPO.Visible = false;
                            rdoSA.Top = btnSetSafeValue.Top;
                        }
                    }

                    // Width runs to the unit column's right edge plus 20 in multi mode, and to the
                    // engineering checkbox's right edge plus 5 otherwise.
                    if (ifMultiTypeCode)
                        this.Width = lbUnit[0].Left + lbUnit[0].Width + 20;
                    else
                        this.Width = ckAsEngineer.Left + ckAsEngineer.Width + 5;
                }
                catch (Exception ex)
                {
                    // Layout failures are reported through EventCenter; controls already added
                    // stay on the form.
                    EventCenter.Raise(ex.Message, "InitAO failed ");
                }
            }

            /// <summary>
            /// Shared click handler for every row's Output and Set buttons. It tells them apart by
            /// the first two characters of the sender's name.
            /// </summary>
            private void AOButtonHandler(object sender, EventArgs e)
            {
                float fOut = 0;
                short hOut = 0;
                short ret = 0;
                short index = 0;
                try
                {
                    // The final character of the name is the channel, e.g. "TS3" gives 3.
                    index = Convert.ToInt16(((Button)sender).Name.Substring(((Button)sender).Name.Length - 1));
                    if (((Button)sender).Name.Substring(0, 2) == "AO")
                    {
                        // The type code used for unit conversion: the channel's own code in multi
                        // mode, otherwise gIO.TT.
                        byte useTypeCode = 0;
                        if (ifMultiTypeCode)
                            useTypeCode = useChTypeCode[index];
                        else
                            useTypeCode = gIO.TT;
                        if (useDataFormat == 0)//float
                        {
                            // In float format with useProtocol below 1, the typed number is sent
                            // as is. Otherwise a checked engineering box multiplies it by 1000 and
                            // truncates to int, e.g. 5.5 becomes 5500.
                            if (gIO.useProtocol < 1)
                            {
                                fOut = Convert.ToSingle(txtOutput[index].Text);
                                hOut = 0;
                            }
                            else
                            {
                                if(ckAsEngineer.Checked)
                                    fOut = FloatToEngineering(useTypeCode, Convert.ToSingle(txtOutput[index].Text));
                                else
                                    fOut = Convert.ToSingle(txtOutput[index].Text);
                                hOut = 0;
                            }
                        }
                        else if (useDataFormat == 1)
                        {
                            // In percent format, an engineering entry is converted to percent of
                            // the range, e.g. type 1 with 12 gives (12−4)/16×100 = 50.
                            if (ckAsEngineer.Checked)
                                fOut = ToAOPercent(useTypeCode, Convert.ToSingle(txtOutput[index].Text));
                            else
                                fOut = Convert.ToSingle(txtOutput[index].Text);
                            hOut = 0;
                        }
                        else
                        {
                            // In the remaining formats an engineering entry becomes raw counts
                            // through ToAOHex. Otherwise the text is parsed as hex, e.g. "7FF" is
                            // 2047, and "FFFF" parses to −1 through Convert.ToInt16's base-16
                            // rules.
                            if (ckAsEngineer.Checked)
                                hOut = (short)ToAOHex(useTypeCode, Convert.ToSingle(txtOutput[index].Text));
                            else
                                hOut = Convert.ToInt16(txtOutput[index].Text, 16);
                            fOut = 0;
                        }
                        // Only one of fOut and hOut is meaningful for the format; the other is 0.
                        // The status is kept in ret and not shown.
                        ret = WriteAO(index, fOut, hOut);
                    }
                    else if (((Button)sender).Name.Substring(0, 2) == "TS")
                    {
                        // The type sent is the combo position: for IDs with 22, position 3 is sent
                        // as 4; for 87026P, 48 is added; otherwise the position itself is sent.
                        // Positions follow the order of the supported codes passed in.
                        if(ID.IndexOf("22")>=0)
                        {
                            if (cboChType[index].SelectedIndex == 3)
                                ret = SetChTypeSlew(index, 4, (byte)cboChSlew[index].SelectedIndex);
                            else
                                ret = SetChTypeSlew(index, (byte)cboChType[index].SelectedIndex, (byte)cboChSlew[index].SelectedIndex);
                            
                        }
                        else if (ID == "87026P")
                            ret = SetChTypeSlew(index, (byte)(cboChType[index].SelectedIndex+48), (byte)cboChSlew[index].SelectedIndex);
                        else
                            ret = SetChTypeSlew(index, (byte)cboChType[index].SelectedIndex, (byte)cboChSlew[index].SelectedIndex);
                        // On success the channel is read back, so the slew list, unit and combo
                        // selection reflect what the device now holds.
                        if (ret == 0)
                            GetTypeSlew(index);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, e.g. a FormatException from non-numeric text, is reported
                    // here and nothing further is written.
                    EventCenter.Raise(ex.Message, "Write Analog output error");
                }
            }

            /// <summary>
            /// Offline, the value goes into the offline arrays and ret stays 0. Online, it is sent
            /// with the current data format.
            /// </summary>
            short WriteAO(short chIndex, float aoFVal, short aoHex)
            {
                short ret = 0;
                // The debug record is tagged with the command and channel and passed by reference
                // to the protocol call.
                CmdDebug cd = new CmdDebug("WriteAO_" + chIndex.ToString());
                if (OffLineFlag)
                {
                    offlineAO[chIndex] = aoFVal;
                    offlineAOHex[chIndex] = aoHex;
                }
                else
                    ret = AOProtocol.Write_AO(gIO, ref cd, chIndex, useDataFormat, aoFVal, aoHex);
                // The cache used by the power-on and safe-value buttons changes only on success,
                // so they store the last accepted output, not what is typed.
                if (ret == 0)
                {
                    realAO[chIndex] = aoFVal;
                    realAOHex[chIndex] = aoHex;
                }
                return ret;
            }

            /// <summary>
            /// Periodic refresh. It follows format and type code changes, reads the values for the
            /// selected view, refreshes units and the wiring column, and returns the current type
            /// codes to the caller.
            /// </summary>
            public byte[] UpdateAO()
            {
                // op records the view chosen this tick, in the same 0/1/2 numbering GetInitOutput
                // uses.
                float aoFVal = 0;
                int hexVal = 0;
                int op = 0;

                // The format is re-read every tick, so a change made elsewhere through gIO.FF is
                // followed here.
                useDataFormat = (byte)(gIO.FF & 3);
                if (preDataFormat != useDataFormat)
                {
                    // Offline, a format change pushes each channel's cached output as both its
                    // power-on and safe value, sent with the new format.
                    if (OffLineFlag)
                    {
                        for (short i = 0; i < AOCh; i++)
                        {
                            SetPowerOnValue(i);
                            SetSafeValue(i);
                        }
                    }

                    // After a format change the entry boxes are reloaded from the last output,
                    // whatever the view, and the new format is marked as handled.
                    GetInitOutput(0);// update analog output
                    preDataFormat = useDataFormat;
                }

                // In the AO view both columns refresh: ReadAO fills the readback column and
                // ReadLastAO the AO value column. The Set buttons are enabled only in this view.
                if (rdoAO.Checked)
                {
                    op = 0;
                    btnSetPowerOn.Enabled = true;
                    btnSetSafeValue.Enabled = true;
                    for (short i = 0; i < AOCh; i++)     // update analog output
                    {
                        ReadAO(i, ref aoFVal, ref hexVal);
                        ReadLastAO(i, ref aoFVal, ref hexVal);
                    }
                }
                if (rdoPO.Checked)
                {
                    // The power-on and safe views disable both Set buttons and show the stored
                    // values in both columns.
                    op = 1;
                    btnSetPowerOn.Enabled = false;
                    btnSetSafeValue.Enabled = false;
                    ReadPowerON();
                }
                else if (rdoSA.Checked)
                {
                    op = 2;
                    btnSetSafeValue.Enabled = false;
                    btnSetPowerOn.Enabled = false;
                    ReadSafeValue();
                }

                bool ifReset = false;
                // Each type code change is handled once, then recorded in preChTypeCode.
                if (ifMultiTypeCode)
                {
                    for (short i = 0; i < AOCh; i++)
                    {
                        if (useChTypeCode[i] != preChTypeCode[i])
                        {
                            ifReset = true;

                            if (OffLineFlag)
                            {
                                // Offline, a new code resets the output: to 4 when code%48 is 1
                                // (the 4–20 span in ToAOFloat), otherwise to 0, e.g. 0x31 gives
                                // 49%48 = 1 and so 4. The result is also pushed as the power-on
                                // and safe value.
                                if ((useChTypeCode[i] % 48) == 1)
                                {
                                    realAO[i] = offlineAO[i] = 4;
                                    realAOHex[i] = offlineAOHex[i] = 4;
                                    WriteAO(i, 4, 4);
                                }
                                else
                                {
                                    realAO[i] = offlineAO[i] = 0;
                                    realAOHex[i] = offlineAOHex[i] = 0;
                                    WriteAO(i, 0, 0);
                                }
                                SetPowerOnValue(i);
                                SetSafeValue(i);
                            }

                            preChTypeCode[i] = useChTypeCode[i];
                        }
                    }
                }
                else
                {
                    // In single mode slot 0 follows gIO.TT on every tick, and a change resets
                    // every channel the same way.
                    useChTypeCode[0] = gIO.TT;
                    if (useChTypeCode[0] != preChTypeCode[0])
                    {
                        ifReset = true;

                        if (OffLineFlag)
                        {
                            for (short i = 0; i < AOCh; i++)
                            {
                                if ((useChTypeCode[0] % 48) == 1)
                                {
                                    realAO[i] = offlineAO[i] = 4;
                                    realAOHex[i] = offlineAOHex[i] = 4;
                                    WriteAO(i, 4, 4);
                                }
                                else
                                {
                                    realAO[i] = offlineAO[i] = 0;
                                    realAOHex[i] = offlineAOHex[i] = 0;
                                    WriteAO(i, 0, 0);
                                }
                                SetPowerOnValue(i);
                                SetSafeValue(i);
                            }
                        }

                        preChTypeCode[0] = useChTypeCode[0];
                    }
                }
                // After a code change the entry boxes are reloaded from the source of the current
                // view.
                if (ifReset)
                    GetInitOutput(op);// update analog output

                // When the engineering box is toggled or the view changes, the entry boxes take
                // the AO value column's text, so what is typed next matches the new presentation.
                if (showAsEngineer != ckAsEngineer.Checked || selectUpdateIndex != op)
                {
                    for (int i=0;i<AOCh;i++)
                        txtOutput[i].Text = lbAOVal[i].Text;
                    showAsEngineer = ckAsEngineer.Checked;
                    selectUpdateIndex = op;
                }

                // A set open-wire bit turns that channel's wiring label red.
                if (ID.IndexOf("28") >= 0 || ID.IndexOf("24C") >= 0)
                {
                    // Colours change only when the status read returns 0; otherwise the previous
                    // colours stay.
                    uint wiring = 0;
                    byte[] wireBits = new byte[AOCh];
                    if (GetWiring(ref wiring, wireBits) == 0)
                        for (int i = 0; i < AOCh; i++)
                            lbWire[i].BackColor = wireBits[i] == 1 ? Color.Red : Color.White;
                }

                // Runs last, so units reflect the codes and checkbox state settled above.
                UpdateUnit();

                // Returns the field array itself, not a copy, so the caller sees later changes and
                // any write by the caller changes this control's codes.
                return useChTypeCode;
            }

            /// <summary>
            /// Reads type and slew from the device only for IDs with 28, 22, 26 or 24C; for others
            /// nothing happens. Exceptions are reported, not thrown.
            /// </summary>
            void GetTypeSlew(short chIndex)
            {
                short ret = 0;
                byte typecode = 0;
                byte slewrate = 0;
                bool ifFind = false;
                try
                {
                    if (ID.IndexOf("28") >= 0 || ID.IndexOf("22") >= 0 || ID.IndexOf("26") >= 0 || ID.IndexOf("24C")>=0)
                    {
                        CmdDebug cd = new CmdDebug("GetChTypeSlew_" + chIndex.ToString());
                        ret = AOProtocol.GetAOTypeSlew(gIO, ref cd, chIndex, ref typecode, ref slewrate);
                        if (ret == 0)
                        {
                            cboChSlew[chIndex].Items.Clear();
                            // Codes whose value modulo 48 is below 2 are the current spans (0–20
                            // and 4–20 in ToAOFloat) and get the current slew list. All others get
                            // the voltage list. The unit set here ignores the engineering box;
                            // UpdateUnit overwrites it on the next tick.
                            if ((typecode % 48) < 2)
                            {
                                if (useDataFormat == 1)
                                    lbUnit[chIndex].Text = "%";
                                else
                                    lbUnit[chIndex].Text = "mA";

                                for (int j = 0; j < 15; j++)
                                    cboChSlew[chIndex].Items.Add(Var.gsSlewRate_Current[j]);
                            }
                            else
                            {
                                if (useDataFormat == 1)
                                    lbUnit[chIndex].Text = "%";
                                else if ((typecode % 48) < 2)
                                    lbUnit[chIndex].Text = "mA";
                                else
                                    lbUnit[chIndex].Text = "V";

                                for (int j = 0; j < 15; j++)
                                    cboChSlew[chIndex].Items.Add(Var.gsSlewRate_Voltage[j]);
                            }
                            // The code is recorded before the combo search, so a code missing from
                            // the list is still used for conversions.
                            useChTypeCode[chIndex] = typecode;
                            // Each item's bracketed hex is compared with the device code; if
                            // several match, the last one stays selected.
                            for (int i = 0; i < cboChType[chIndex].Items.Count; i++)
                            {
                                string item = (string)cboChType[chIndex].Items[i];
                                if (Convert.ToByte(item.Substring(1, 2), 16) == typecode)
                                {
                                    cboChType[chIndex].SelectedIndex = i;
                                    ifFind = true;
                                }
                            }
                            // With no match, a message box is shown and the type selection is left
                            // as it was.
                            if (!ifFind)
                                MessageBox.Show(gIO.module.ID + "has not channel type " + String.Format("{0:X2}h", typecode), "Error");
                            // The slew rate is used as a list index. A value beyond the 15 entries
                            // throws, and the catch below reports it.
                            cboChSlew[chIndex].SelectedIndex = slewrate;
                        }
                    }
                }
                catch (Exception ex)
                {
                    EventCenter.Raise(ex.Message, "Exception at GetChTypeSlew");
                }
            }

            /// <summary>
            /// Fills the readback column (ShowData with type 1). Offline, the offline arrays are
            /// returned and ret stays 0.
            /// </summary>
            short ReadAO(short chIndex, ref float aoFVal, ref int aoHVal)
            {
                short ret = 0;
                byte typecode = 0;
                if (ifMultiTypeCode)
                    typecode = useChTypeCode[chIndex];
                else
                    typecode = gIO.TT;
                CmdDebug cd = new CmdDebug("ReadAO_" + chIndex.ToString());
                if (OffLineFlag)
                {
                    aoFVal = offlineAO[chIndex];
                    aoHVal = offlineAOHex[chIndex];
                }
                else
                    ret = AOProtocol.Read_AO(gIO, ref cd, chIndex, useDataFormat, ref aoFVal, ref aoHVal);
                if (ret == 0)
                {
                    ShowData(chIndex, 1, typecode, aoFVal, aoHVal);
                }
                return ret;
            }

            /// <summary>
            /// Fills the AO value column (ShowData with type 0). GetInitOutput also calls this, so
            /// reloading the boxes refreshes that column too.
            /// </summary>
            short ReadLastAO(short chIndex, ref float aoFVal, ref int aoHVal)
            {
                short ret = 0;
                CmdDebug cd = new CmdDebug("ReadLastAO_" + chIndex.ToString());
                byte typecode = 0;
                if (ifMultiTypeCode)
                    typecode = useChTypeCode[chIndex];
                else
                    typecode = gIO.TT;

                if (OffLineFlag)
                {
                    aoFVal = offlineAO[chIndex];
                    aoHVal = offlineAOHex[chIndex];
                }
                else
                    ret = AOProtocol.Read_LastAO(gIO, ref cd, chIndex, useDataFormat, ref aoFVal, ref aoHVal);

                if (ret == 0)
                {
                    ShowData(chIndex, 0, typecode, aoFVal, aoHVal);
                }
                return ret;
            }

            /// <summary>
            /// Type 0 writes the AO value label and any other value writes the readback label; the
            /// two halves apply the same rules.
            /// </summary>
            void ShowData(short chIndex, int type, byte tt, float aoFVal, int aoHVal)
            {
                if (type == 0)
                {
                    // In hex format, raw counts are converted to engineering first. For IDs with
                    // 26 the raw value is read as unsigned (−1 becomes 65535); for others as
                    // signed (65535 becomes −1). Engineering shows "00.000", e.g. 4.5 as "04.500";
                    // otherwise hex is shown with 3 digits for 22/21 and 4 for other IDs.
                    if (useDataFormat == 2)//hex
                    {
                        if(ID.IndexOf("26")>=0)
                            aoFVal = ToAOFloat(tt, (UInt16)aoHVal);
                        else
                            aoFVal = ToAOFloat(tt, (short)aoHVal);
                        if (ckAsEngineer.Checked)
                            lbAOVal[chIndex].Text = String.Format("{0:00.000}", aoFVal);
                        else if (ID.IndexOf("22") >= 0 || ID.IndexOf("21") >= 0)
                            lbAOVal[chIndex].Text = String.Format("{0:X3}", aoHVal);
                        else
                            lbAOVal[chIndex].Text = String.Format("{0:X4}", aoHVal);
                    }
                    else if (useDataFormat == 1)//%
                    {
                        // In percent format, engineering mode converts back to units, e.g. type 1
                        // at 50 shows 12.
                        if (ckAsEngineer.Checked)
                            lbAOVal[chIndex].Text = String.Format("{0:00.000}", PercentToAO(tt, aoFVal));
                        else
                            lbAOVal[chIndex].Text = String.Format("{0:00.000}",aoFVal);
                    }
                    else
                    {
                        // In float format, useProtocol below 1 shows three decimals. Otherwise
                        // engineering mode divides by 1000, e.g. 12000 shows "12.000", and plain
                        // mode shows the default text of the float.
                        if (gIO.useProtocol < 1)
                            lbAOVal[chIndex].Text = String.Format("{0:00.000}", aoFVal);
                        else
                        {
                            if (ckAsEngineer.Checked)
                                lbAOVal[chIndex].Text = String.Format("{0:00.000}", EngineeringToAOFloat(tt, aoFVal));
                            else
                                lbAOVal[chIndex].Text = String.Format("{0}", aoFVal);
                        }
                    }
                }
                else
                {
                    // Readback half, with the same rules as above.
                    if (useDataFormat == 2)//hex
                    {
                        if (ID.IndexOf("26") >= 0)
                            aoFVal = ToAOFloat(tt, (UInt16)aoHVal);
                        else
                            aoFVal = ToAOFloat(tt, (short)aoHVal);
                        if (ckAsEngineer.Checked)
                            lbAOReadBack[chIndex].Text = String.Format("{0:00.000}", aoFVal);
                        else if (ID.IndexOf("22") >= 0 || ID.IndexOf("21") >= 0)
                            lbAOReadBack[chIndex].Text = String.Format("{0:X3}", aoHVal);
                        else
                            lbAOReadBack[chIndex].Text = String.Format("{0:X4}", aoHVal);
                    }
                    else if (useDataFormat == 1)//%
                    {
                        if (ckAsEngineer.Checked)
                            lbAOReadBack[chIndex].Text = String.Format("{0:00.000}", PercentToAO(tt, aoFVal));
                        else
                            lbAOReadBack[chIndex].Text = String.Format("{0:00.000}", aoFVal);
                    }
                    else
                    {
                        if (gIO.useProtocol < 1)
                            lbAOReadBack[chIndex].Text = String.Format("{0:00.000}", aoFVal);
                        else
                        {
                            if (ckAsEngineer.Checked)
                                lbAOReadBack[chIndex].Text = String.Format("{0:00.000}",EngineeringToAOFloat(tt,aoFVal));
                            else
                                lbAOReadBack[chIndex].Text = String.Format("{0}", aoFVal);
                        }
                    }
                }
            }

            /// <summary>
            /// The action picks the source: 0 last output, 1 power-on, 2 safe value, matching the
            /// op numbers in UpdateAO.
            /// </summary>
            void GetInitOutput(int action)
            {
                short ret = -1;
                for (short i = 0; i < AOCh; i++)
                {
                    float powerOnFVal = 0;
                    int powerOnLVal = 0;
                    byte typecode = 0;
                    if (ifMultiTypeCode)
                        typecode = useChTypeCode[i];
                    else
                        typecode = gIO.TT;

                    if (action == 0)
                        ret = ReadLastAO(i, ref powerOnFVal, ref powerOnLVal);
                    else if (action == 1)
                        ret = GetPowerOnValue(i, ref powerOnFVal, ref powerOnLVal);
                    else if (action == 2)
                        ret = GetSafeValue(i, ref powerOnFVal, ref powerOnLVal);
                    // The offline arrays take whatever was read, even when the call failed; the
                    // raw value is truncated to short.
                    offlineAO[i] = powerOnFVal;
                    offlineAOHex[i] = (short)powerOnLVal;
                    // The boxes change only on a successful read, and a format outside 0–2 leaves
                    // them unchanged.
                    if (ret == 0)
                    {
                        switch (useDataFormat)
                        {
                            case 0:
                                if (gIO.useProtocol < 1)
                                    txtOutput[i].Text = String.Format("{0:0.000}", powerOnFVal);
                                else
                                {
                                    // Engineering mode divides by 1000, matching the ×1000 applied
                                    // when writing.
                                    if (ckAsEngineer.Checked)
                                        txtOutput[i].Text = String.Format("{0:0.000}", EngineeringToAOFloat(typecode, powerOnFVal));
                                    else
                                        txtOutput[i].Text = String.Format("{0}", powerOnFVal);
                                }
                                break;
                            case 1:
                                // Percent is shown converted to units, e.g. 25% with type 2 gives
                                // 2.5, and without fixed decimals.
                                if (ckAsEngineer.Checked)
                                    txtOutput[i].Text = PercentToAO(typecode, powerOnFVal).ToString();
                                else
                                    txtOutput[i].Text = String.Format("{0:0.000}", powerOnFVal);
                                break;
                            case 2:
                                if (ckAsEngineer.Checked)
                                {
                                    // The signed or unsigned reading of raw counts follows the
                                    // same ID rule as ShowData.
                                    if (ID.IndexOf("26") >= 0)
                                        txtOutput[i].Text = String.Format("{0:0.000}", ToAOFloat(typecode, (ushort)powerOnLVal));
                                    else
                                        txtOutput[i].Text = String.Format("{0:0.000}", ToAOFloat(typecode, (short)powerOnLVal));
                                }
                                else
                                {
                                    // Hex is shown with 3 digits for IDs with 22 or 21, and 4
                                    // digits otherwise.
                                    if (ID.IndexOf("22") >= 0 || ID.IndexOf("21")>=0)
                                        txtOutput[i].Text = String.Format("{0:X3}", (short)powerOnLVal);
                                    else
                                        txtOutput[i].Text = String.Format("{0:X4}", (short)powerOnLVal);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            /// <summary>
            /// Shows power-on values in both columns. Each channel has its own try, so one failure
            /// does not stop the rest, and channels whose read fails keep their previous text.
            /// Nothing is read for IDs containing 7021.
            /// </summary>
            void ReadPowerON()
            {
                // These locals carry over between channels. A failed read is not shown, because
                // both columns update only on a 0 status.
                short ret = 0;
                float powerOnFVal = 0;
                int powerOnLVal = 0;
                // IDs containing 7021 skip the loop entirely.
                if (ID.IndexOf("7021") < 0)
                {
                    for (short i = 0; i < AOCh; i++)
                    {
                        try
                        {
                            if (ID.IndexOf("7021") < 0)
                                ret = GetPowerOnValue(i, ref powerOnFVal, ref powerOnLVal);
                            else
                                ret = GetPowerOnValue(-1, ref powerOnFVal, ref powerOnLVal);

                            byte typecode = 0;
                            if (ifMultiTypeCode)
                                typecode = useChTypeCode[i];
                            else
                                typecode = gIO.TT;
                            if (ret == 0)
                            {
                                // Both columns show the stored value, so the screen reads the same
                                // in either column.
                                ShowData(i, 0, typecode, powerOnFVal, powerOnLVal);
                                ShowData(i, 1, typecode, powerOnFVal, powerOnLVal);
                            }
                        }
                        catch (Exception ex) 
                        {
                            EventCenter.Raise(ex.Message, " Exception at Read Power ON Value");
                        }
                    }
                }
            }

            /// <summary>
            /// Shows safe values in both columns. There is no try here, so exceptions from
            /// GetSafeValue leave this method and UpdateAO.
            /// </summary>
            void ReadSafeValue()
            {
                short ret = 0;
                float safeFVal = 0;
                int safeLVal = 0;
                for (short i = 0; i < AOCh; i++)
                {
                    // IDs containing 7021 pass −1 as the channel on every pass, so each row shows
                    // the result of the same call.
                    if (ID.IndexOf("7021") < 0)
                        ret = GetSafeValue(i, ref safeFVal, ref safeLVal);
                    else
                        ret = GetSafeValue(-1, ref safeFVal, ref safeLVal);

                    if (ret == 0)
                    {
                        byte typecode = 0;
                        if (ifMultiTypeCode)
                            typecode = useChTypeCode[i];
                        else
                            typecode = gIO.TT;
                        ShowData(i, 0, typecode, safeFVal, safeLVal);
                        ShowData(i, 1, typecode, safeFVal, safeLVal);
                    }
                }
            }

            /// <summary>
            /// Sends the channel's cached realAO/realAOHex, with the current data format, as its
            /// power-on value. The text box is not used, and offline mode still goes through
            /// AOProtocol.
            /// </summary>
            short SetPowerOnValue(short chIndex)
            {
                CmdDebug cd = new CmdDebug("SetAOPowerOnValue_" + chIndex.ToString());
                return AOProtocol.SetPowerOn_AO(gIO, ref cd, useDataFormat, chIndex, realAOHex[chIndex], realAO[chIndex]);
            }

            /// <summary>
            /// Protocol exceptions are caught here, not reported, and return -1. The raw value is
            /// cleared before the call.
            /// </summary>
            short GetPowerOnValue(short chIndex, ref float powerOnFVal, ref int powerOnLVal)
            {
                // −1 is returned when the protocol call throws.
                short ret = -1;
                powerOnLVal = 0;
                CmdDebug cd = new CmdDebug("GetAOPowerOnValue_" + chIndex.ToString());
                try
                {
                    ret = AOProtocol.GetPowerOn_AO(gIO, ref cd, useDataFormat, chIndex, ref powerOnFVal, ref powerOnLVal);
                }
                catch (Exception)
                {
                }
                return ret;
            }

            /// <summary>
            /// Stores every channel's last accepted output as its power-on value; the returned
            /// statuses are ignored.
            /// </summary>
            private void btnSetPowerOn_Click(object sender, EventArgs e)
            {
                for (short i = 0; i < AOCh; i++)
                    SetPowerOnValue(i);
            }

            /// <summary>
            /// Same as SetPowerOnValue but with the safe-value command.
            /// </summary>
            short SetSafeValue(short chIndex)
            {
                CmdDebug cd = new CmdDebug("SetAOSafeValue_" + chIndex.ToString());
                return AOProtocol.SetSafeValue_AO(gIO, ref cd, useDataFormat, chIndex, realAOHex[chIndex], realAO[chIndex]);
            }

            /// <summary>
            /// Only the raw value is cleared before the call. Unlike GetPowerOnValue, exceptions
            /// are not caught here.
            /// </summary>
            short GetSafeValue(short chIndex, ref float safeFVal, ref int safeLVal)
            {
                safeLVal = 0;
                CmdDebug cd = new CmdDebug("GetAOSafeValue_" + chIndex.ToString());
                return AOProtocol.GetSafeValue_AO(gIO, ref cd, useDataFormat, chIndex, ref safeFVal, ref safeLVal);
            }

            /// <summary>
            /// Stores every channel's last accepted output as its safe value; the statuses are
            /// ignored.
            /// </summary>
            private void btnSetSafeValue_Click(object sender, EventArgs e)
            {
                for (short i = 0; i < AOCh; i++)
                    SetSafeValue(i);
            }

            /// <summary>
            /// Returns -1 without sending for IDs that contain none of 28, 22, 26 or 24C. On success
            /// the new code is recorded, so the next UpdateAO sees it differ from preChTypeCode.
            /// </summary>
            short SetChTypeSlew(short chIndex, byte typeCode, byte slewRate)
            {
                short ret = -1;
                if (ID.IndexOf("28") >= 0 || ID.IndexOf("22") >= 0 || ID.IndexOf("26") >= 0 || ID.IndexOf("24C") >= 0)
                {
                    CmdDebug cd = new CmdDebug("SetChTypeSlew_" + chIndex.ToString());
                    // The code is recorded exactly as sent, e.g. 87026P at list position 1 stores
                    // 49.
                    ret = AOProtocol.SetAOTypeSlew(gIO, ref cd, chIndex, typeCode, slewRate);
                    if (ret == 0)
                        useChTypeCode[chIndex] = typeCode;
                }
                return ret;
            }

            /// <summary>
            /// Refreshes range and unit labels from the recorded codes. In single mode every
            /// channel uses slot 0, which UpdateAO has just set from gIO.TT.
            /// </summary>
            void UpdateUnit()
            {
                byte typecode = 0;

                for (int i = 0; i < AOCh; i++)
                {
                    if (ifMultiTypeCode)
                        typecode = useChTypeCode[i];
                    else
                        typecode = useChTypeCode[0];

                    // Only single mode has range labels. Codes below 48 are looked up at code+48,
                    // as in InitChTypeCode.
                    if (!ifMultiTypeCode)
                    {
                        if (typecode < 48)
                            lbRange[i].Text = Var.gsRangeCode[typecode + 48];
                        else
                            lbRange[i].Text = Var.gsRangeCode[typecode];
                    }

                    // Current spans (code%48 below 2) show mA and others V. Percent format shows %
                    // unless engineering mode is on, since values are then shown in units.
                    if ((typecode % 48) < 2)
                    {
                        if (useDataFormat == 1) //%
                            if (ckAsEngineer.Checked)
                                lbUnit[i].Text = "mA";
                            else
                                lbUnit[i].Text = "%";
                        else
                            lbUnit[i].Text = "mA";
                    }
                    else
                    {
                        if (useDataFormat == 1) //%
                            if (ckAsEngineer.Checked)
                                lbUnit[i].Text = "V";
                            else
                                lbUnit[i].Text = "%";
                        else
                            lbUnit[i].Text = "V";
                    }
                }
            }

            /// <summary>
            /// These properties read through gIO.module on every access, so they always follow the
            /// current module.
            /// </summary>
            int Firmware
            {
                get { return Utility.ToFirmware(gIO.module.Firmware); }
            }
            string ID
            {
                get { return gIO.module.ID; }
            }
            short DOCh
            {
                get { return gIO.module.doCh; }
            }
            short DICh
            {
                get { return gIO.module.diCh; }
            }
            short AICh
            {
                get { return gIO.module.aiCh; }
            }
            short AOCh
            {
                get { return gIO.module.aoCh; }
            }

            /// <summary>
            /// Converts raw counts to units by span: code%48 0 is 0–20, 1 is 4–20, 2 is 0–10, 3 is
            /// ±10, 4 is 0–5 and 5 is ±5; other codes give 0. Full scale depends on the ID, e.g.
            /// type 1 with raw 2048 on a 4095-scale ID gives 20 − 16×(2047/4095) ≈ 12.002.
            /// </summary>
            private float ToAOFloat(short typeCode, int rawData)
            {
                float ResultData = 0;
                switch (typeCode % 48)
                {
                    case 0:
                        // The ID tests run in order and the first match decides the scale: 4095,
                        // then 16383 for IDs with 7024, then 65535.
                        if(ID.IndexOf("21") >= 0 || ID.IndexOf("22") >= 0 || ID=="87028C")
                            aoHexToFloat(rawData, 0, 4095, 0.0f, 20.0f, out ResultData);
                        else if (ID.IndexOf("7024") >= 0)
                            aoHexToFloat(rawData, 0, 16383, 0.0f, 20.0f, out ResultData);
                        else
                            aoHexToFloat(rawData, 0, 65535, 0.0f, 20.0f, out ResultData);// mA
                        break;
                    case 1:
                        if(ID.IndexOf("21") >= 0 || ID.IndexOf("22") >= 0 || ID=="87028C")
                            aoHexToFloat(rawData, 0, 4095, 4.0f, 20.0f, out ResultData);
                        else if (ID.IndexOf("7024") >= 0)
                            aoHexToFloat(rawData, 0, 16383, 4.0f, 20.0f, out ResultData);
                        else
                            aoHexToFloat(rawData, 0, 65535, 4.0f, 20.0f, out ResultData);// mA
                        break;
                    case 2:
                        if(ID.IndexOf("21") >= 0 || ID.IndexOf("22") >= 0 || ID=="87028C")
                            aoHexToFloat(rawData, 0, 4095, 0.0f, 10.0f, out ResultData);
                        else if (ID.IndexOf("7024") >= 0)
                            aoHexToFloat(rawData, 0, 16383, 0.0f, 10.0f, out ResultData);// V
                        else
                            aoHexToFloat(rawData, 0, 65535, 0.0f, 10.0f, out ResultData);// V
                        break;
                    // Bipolar spans use signed raw ranges: ±16384 for 7024, ±2048 for 87028C,
                    // ±32768 otherwise.
                    case 3:
                        if (ID.IndexOf("7024") >= 0)
                            aoHexToFloat(rawData, -16384, 16383, -10.0f, 10.0f, out ResultData);// V
                        else if(ID=="87028C")
                            aoHexToFloat(rawData, -2048, 2047, -10.0f, 10.0f, out ResultData);// V
                        else
                            aoHexToFloat(rawData, -32768, 32767, -10.0f, 10.0f, out ResultData);// V
                        break;
                    case 4:
                        // For 0–5 the 4095 scale applies to IDs with 22 or 87028C, but not to IDs
                        // with only 21.
                        if (ID.IndexOf("22") >= 0 || ID=="87028C")
                            aoHexToFloat(rawData, 0, 4095, 0.0f, 5.0f, out ResultData);// V
                        else if (ID.IndexOf("7024") >= 0)
                            aoHexToFloat(rawData, 0, 16383, 0.0f, 5.0f, out ResultData);// V
                        else
                            aoHexToFloat(rawData, 0, 65535, 0.0f, 5.0f, out ResultData);// V
                        break;
                    case 5:
                        if (ID.IndexOf("7024") >= 0)
                            aoHexToFloat(rawData, -16384, 16383, -5.0f, 5.0f, out ResultData);// V
                        else if(ID=="87028C")
                            aoHexToFloat(rawData, -2048, 2047, -5.0f, 5.0f, out ResultData);// V
                        else
                            aoHexToFloat(rawData, -32768, 32767, -5.0f, 5.0f, out ResultData);// V
                        break;
                    default:
                        break;
                }
                return ResultData;
            }

            /// <summary>
            /// Linear map from [refBegin, refEnd] to [targetBegin, targetEnd], measured back from
            /// the top end, e.g. raw −16384 on ±16384 gives 10 − 20×(32767/32767) = −10.
            /// </summary>
            void aoHexToFloat(int rawData, int refBegin, int refEnd, float targetBegin, float targetEnd, out float ResultData)
            {
                ResultData = targetEnd - (targetEnd - targetBegin) * (((float)(refEnd - rawData)) / (refEnd - refBegin));
            }

            /// <summary>
            /// The inverse of ToAOFloat, with the same spans and ID scales; other codes give 0.
            /// E.g. type 1 with 12 on the 4095 scale gives 4095 − 4095×(8/16) = 2047.5, stored as
            /// 2047.
            /// </summary>
            private int ToAOHex(short typeCode, float rawData)
            {
                int ResultData = 0;
                switch (typeCode % 48)
                {
                    case 0:
                        if(ID.IndexOf("22") >= 0 || ID.IndexOf("21") >= 0 || ID=="87028C")
                            aoFloatToHex(rawData, 0, 20, 0, 4095, out ResultData);// mA
                        else if (ID.IndexOf("7024") >= 0)
                            aoFloatToHex(rawData, 0, 20, 0, 16383, out ResultData);// mA
                        else
                            aoFloatToHex(rawData, 0, 20, 0, 65535, out ResultData);// mA
                        break;
                    case 1:
                        if(ID.IndexOf("22") >= 0 || ID.IndexOf("21") >= 0 || ID=="87028C")
                            aoFloatToHex(rawData, 4, 20, 0, 4095, out ResultData);// mA
                        else if (ID.IndexOf("7024") >= 0)
                            aoFloatToHex(rawData, 4, 20, 0, 16383, out ResultData);// mA
                        else
                            aoFloatToHex(rawData, 4, 20, 0, 65535, out ResultData);// mA
                        break;
                    case 2:
                        if(ID.IndexOf("22") >= 0 || ID.IndexOf("21") >= 0 || ID=="87028C")
                            aoFloatToHex(rawData, 0, 10, 0, 4095, out ResultData);// V
                        else if (ID.IndexOf("7024") >= 0)
                            aoFloatToHex(rawData, 0, 10, 0, 16383, out ResultData);// V
                        else
                            aoFloatToHex(rawData, 0, 10, 0, 65535, out ResultData);// V
                        break;
                    case 3:
                        if (ID.IndexOf("7024") >= 0)
                            aoFloatToHex(rawData, -10, 10, -16384, 16383, out ResultData);// V
                        else if(ID=="87028C")
                            aoFloatToHex(rawData, -10, 10, -2048, 2047, out ResultData);// V
                        else
                            aoFloatToHex(rawData, -10, 10, -32768, 32767, out ResultData);// V
                        break;
                    case 4:
                        if (ID.IndexOf("22") >= 0 || ID=="87028C")
                            aoFloatToHex(rawData, 0, 5, 0, 4095, out ResultData);// V
                        else if (ID.IndexOf("7024") >= 0)
                            aoFloatToHex(rawData, 0, 5, 0, 16383, out ResultData);// V
                        else
                            aoFloatToHex(rawData, 0, 5, 0, 65535, out ResultData);// V
                        break;
                    case 5:
                        if (ID.IndexOf("7024") >= 0)
                            aoFloatToHex(rawData, -5, 5, -16384, 16383, out ResultData);// V
                        else if(ID=="87028C")
                            aoFloatToHex(rawData, -5, 5, -2048, 2047, out ResultData);// V
                        else
                            aoFloatToHex(rawData, -5, 5, -32768, 32767, out ResultData);// V
                        break;
                    default:
                        break;
                }
                return ResultData;
            }

            void aoFloatToHex(float rawData, float refBegin, float refEnd, int targetBegin, int targetEnd, out int ResultData)
            {
                // The cast to short drops the fraction toward zero before the result is widened
                // back to int.
                ResultData = (short)(targetEnd - (targetEnd - targetBegin) * ((refEnd - rawData) / (refEnd - refBegin)));
            }

            /// <summary>
            /// Converts units to percent of the span. Type 1 is measured from 4, e.g. 8 gives 25,
            /// and the bipolar spans give −100 to 100. Other codes give 0.
            /// </summary>
            private float ToAOPercent(short typeCode, float rawData)
            {
                float ResultData = 0;
                switch (typeCode % 48)
                {
                    case 0:
                        ResultData = (rawData / 20) * 100;
                        break;
                    case 1:
                        ResultData = ((rawData - 4) / 16) * 100;
                        break;
                    case 2:
                        ResultData = (rawData / 10) * 100;
                        break;
                    case 3:
                        ResultData = (rawData / 10) * 100;
                        break;
                    case 4:
                        ResultData = (rawData / 5) * 100;
                        break;
                    case 5:
                        ResultData = (rawData / 5) * 100;
                        break;
                    default:
                        break;
                }
                return ResultData;
            }

            /// <summary>
            /// The inverse of ToAOPercent, e.g. type 1 at 50 gives 50/100×16 + 4 = 12.
            /// </summary>
            private float PercentToAO(short typeCode, float rawData)
            {
                float ResultData = 0;
                switch (typeCode % 48)
                {
                    case 0:
                        ResultData = (rawData / 100) * 20;
                        break;
                    case 1:
                        ResultData = (rawData / 100) * 16 + 4;
                        break;
                    case 2:
                        ResultData = (rawData / 100) * 10;
                        break;
                    case 3:
                        ResultData = (rawData / 100) * 10;
                        break;
                    case 4:
                        ResultData = (rawData / 100) * 5;
                        break;
                    case 5:
                        ResultData = (rawData / 100) * 5;
                        break;
                    default:
                        break;
                }
                return ResultData;
            }

            /// <summary>
            /// Multiplies by 1000 for codes 0–5 and truncates to int, e.g. 5.5 gives 5500. Other
            /// codes give 0.
            /// </summary>
            private int FloatToEngineering(short typeCode, float rawData)
            {
                float ResultData = 0;
                switch (typeCode % 48)
                {
                    case 0:
                        ResultData = rawData * 1000;
                        break;
                    case 1:
                        ResultData = rawData * 1000;
                        break;
                    case 2:
                        ResultData = rawData * 1000;
                        break;
                    case 3:
                        ResultData = rawData * 1000;
                        break;
                    case 4:
                        ResultData = rawData * 1000;
                        break;
                    case 5:
                        ResultData = rawData * 1000;
                        break;
                    default:
                        break;
                }
                return (int)ResultData;
            }

            /// <summary>
            /// Divides by 1000 for codes 0–5, e.g. 12000 gives 12. Other codes give 0.
            /// </summary>
            private float EngineeringToAOFloat(short typeCode, float rawData)
            {
                float ResultData = 0;
                switch (typeCode % 48)
                {
                    case 0:
                        ResultData = rawData / 1000;
                        break;
                    case 1:
                        ResultData = rawData / 1000;
                        break;
                    case 2:
                        ResultData = rawData / 1000;
                        break;
                    case 3:
                        ResultData = rawData / 1000;
                        break;
                    case 4:
                        ResultData = rawData / 1000;
                        break;
                    case 5:
                        ResultData = rawData / 1000;
                        break;
                    default:
                        break;
                }
                return ResultData;
            }

            private short GetWiring(ref uint wiring, byte[] bitArr)
            {
                short ret = 0;
                CmdDebug cd = new CmdDebug("GetWiring");
                // Online, the protocol fills the status word and the per-channel array. Offline, a
                // status of 0 is expanded into one entry per channel by Protocol.toBinary and 0 is
                // returned.
                if (!OffLineFlag)
                    ret = AOProtocol.GetChWiringStatus(gIO, ref cd, ref wiring, bitArr);
                else
                {
                    wiring = 0;
                    Protocol.toBinary(wiring, gIO.module.aoCh, bitArr);
                }
                return ret;
            }
        #endregion

            protected override void Dispose(bool disposing)
            {
                // Disposes the designer container; the row controls sit in Controls and are
                // disposed by the base class.
                if (disposing && components != null)
                    components.Dispose();
                base.Dispose(disposing);
            }

            /// <summary>
            /// Creates the column headers, the three view radio buttons, both Set buttons and the
            /// engineering checkbox. rdoAO starts checked, so the first UpdateAO runs the AO view.
            /// InitAO later moves the headers, and for some IDs the radios and safe-value button.
            /// </summary>
            private void InitializeComponent()
            {
                this.lbWireStatus = new Label();
                this.lbReadBack = new Label();
                this.lbAO = new Label();
                this.rdoSA = new RadioButton();
                this.rdoPO = new RadioButton();
                this.rdoAO = new RadioButton();
                this.btnSetSafeValue = new Button();
                this.btnSetPowerOn = new Button();
                this.ckAsEngineer = new CheckBox();
                this.SuspendLayout();

                this.lbWireStatus.Location = new Point(247, 2);
                this.lbWireStatus.Name = "lbWireStatus";
                this.lbWireStatus.Size = new Size(45, 19);
                this.lbWireStatus.Text = "Wiring";

                this.lbReadBack.Location = new Point(375, 3);
                this.lbReadBack.Name = "lbReadBack";
                this.lbReadBack.Size = new Size(69, 18);
                this.lbReadBack.Text = "Readback";

                this.lbAO.Location = new Point(304, 3);
                this.lbAO.Name = "lbAO";
                this.lbAO.Size = new Size(65, 18);
                this.lbAO.Text = "AO Value";

                this.rdoSA.Location = new Point(133, 277);
                this.rdoSA.Name = "rdoSA";
                this.rdoSA.Size = new Size(165, 23);
                this.rdoSA.TabIndex = 52;
                this.rdoSA.Text = "Read Safe Value";

                this.rdoPO.Location = new Point(135, 259);
                this.rdoPO.Name = "rdoPO";
                this.rdoPO.Size = new Size(165, 19);
                this.rdoPO.TabIndex = 51;
                this.rdoPO.Text = "Read Power ON Value";

                this.rdoAO.Checked = true;
                this.rdoAO.Location = new Point(135, 238);
                this.rdoAO.Name = "rdoAO";
                this.rdoAO.Size = new Size(84, 20);
                this.rdoAO.TabIndex = 50;
                this.rdoAO.Text = "Read AO";

                this.btnSetSafeValue.Location = new Point(18, 275);
                this.btnSetSafeValue.Name = "btnSetSafeValue";
                this.btnSetSafeValue.Size = new Size(102, 26);
                this.btnSetSafeValue.TabIndex = 49;
                this.btnSetSafeValue.Text = "Set Safe Value";
                this.btnSetSafeValue.Click += new EventHandler(this.btnSetSafeValue_Click);

                this.btnSetPowerOn.Location = new Point(17, 243);
                this.btnSetPowerOn.Name = "btnSetPowerOn";
                this.btnSetPowerOn.Size = new Size(103, 26);
                this.btnSetPowerOn.TabIndex = 48;
                this.btnSetPowerOn.Text = "Set Power On";
                this.btnSetPowerOn.Click += new EventHandler(this.btnSetPowerOn_Click);

                this.ckAsEngineer.Location = new Point(306, 277);
                this.ckAsEngineer.Name = "ckAsEngineer";
                this.ckAsEngineer.Size = new Size(223, 21);
                this.ckAsEngineer.TabIndex = 53;
                this.ckAsEngineer.Text = "Operate as engineering format";

                this.AutoScaleDimensions = new SizeF(96F, 96F);
                this.AutoScaleMode = AutoScaleMode.Dpi;
                this.Controls.Add(this.ckAsEngineer);
                this.Controls.Add(this.lbWireStatus);
                this.Controls.Add(this.lbReadBack);
                this.Controls.Add(this.lbAO);
                this.Controls.Add(this.rdoSA);
                this.Controls.Add(this.rdoPO);
                this.Controls.Add(this.rdoAO);
                this.Controls.Add(this.btnSetSafeValue);
                this.Controls.Add(this.btnSetPowerOn);
                this.Name = "AOCtrl";
                this.Size = new Size(544, 310);
                this.ResumeLayout(false);
            }
    }
}
