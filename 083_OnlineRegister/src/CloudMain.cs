/*
 * Drives a license registration form. The user picks a .sn license file, and its dog number, user
 * count and authorization code are read and shown; the company, responsible-person,
 * legal-representative and purchase groups are then revealed for editing. On send, the fields are
 * validated in a fixed order and copied into a RegisterInfo. They are submitted through
 * ProductValidateManager together with this machine's hardware fingerprint and the raw license
 * file text, and a later click asks for the result by dog number. Whether sending is allowed is
 * decided by comparing the loaded license and this machine's fingerprint with the request already
 * stored for that dog number. Most editable fields are bound to Settings.Default and are persisted
 * when Save_RegInfo saves the settings.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ZalvoLio.Frame.Fingerprint;

namespace OnlineRegister
{
    public partial class CloudMain : Form
    {
        /// <summary>
        /// Text shown by the modules link. It is rebuilt from scratch on each license load and
        /// filled only for dog numbers starting with 716, one line per module with its user count.
        /// </summary>
        string moduleStr = "";
        public CloudMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Load order matters: Bind_Area must fill cbArea's data source before Bind_RegInfo selects
        /// the saved area code. A license is reloaded only when the path restored from settings
        /// still names an existing file; otherwise the groups stay hidden as the designer left
        /// them.
        /// </summary>
        private void CloudMain_Load(object sender, EventArgs e)
        {
            Bind_Area();
            Bind_RegInfo();
            if (!string.IsNullOrEmpty(this.txFile.Text) && System.IO.File.Exists(this.txFile.Text))
            {
                loadAuthFile(this.txFile.Text);
            }
        }
        /// <summary>
        /// 根据文件路径加载授权文件
        /// </summary>
        /// <param name="filePath"></param>
        private void loadAuthFile(string filePath)
        {
            // Any exception while reading the license or checking its server state lands in the
            // catch, which hides the form groups and shows the message. This includes a dog number
            // shorter than three characters reaching Substring.
            try
            {
                // Reset so a second load does not append the modules of the previous file, and
                // hide the link until a 716 license turns it back on.
                moduleStr = "";
                lkShowModules.Visible = false;
                this.txFile.Text = filePath;
                if (string.IsNullOrEmpty(this.txFile.Text))
                {
                    MessageBox.Show("请选择授权文件！");
                    return;
                }
                // The license is built here with true and a file path; SetBtnSendRegInfoState
                // builds the same type with false and the AuthFileInfo text from the server row.
                ZalvoLioLicense<LicenseInfo> license = new ZalvoLioLicense<LicenseInfo>(true, this.txFile.Text);
                this.txtDogNo.Text = license.License.dogNum;
                this.tbOpCount.Text = license.License.userAmount.ToString();
                this.txAuthCode.Text = license.License.authCode;
                // The first three characters of the dog number select the product label. For
                // example, a dog number beginning 716 takes the module branch, and any unlisted
                // prefix shows the unknown-version text.
                string dog = this.txtDogNo.Text.Substring(0, 3);
                switch (dog)
                {
                    case "711":
                        this.tbProduct.Text = "管家婆CRM企业版";
                        break;
                    case "712":
                        this.tbProduct.Text = "管家婆CRM标准版";
                        break;
                    case "731":
                        this.tbProduct.Text = "管家婆CRM大众版";
                        break;
                    case "714":
                        this.tbProduct.Text = "任我行协同CRM";
                        break;
                    case "717":
                        this.tbProduct.Text = "任我行CRM精华版";
                        break;
                    case "718":
                        this.tbProduct.Text = "任我行CRM10周年IT专版";
                        break;
                    case "719":
                        this.tbProduct.Text = "任我行协同OA";
                        break;
                    case "723":
                        this.tbProduct.Text = "管家婆大众增强版";
                        break;
                    case "716":
                        lkShowModules.Visible = true;
                        this.tbProduct.Text = "任我行协同CRM(模块)";
                        // Each module adds its label when its number matches one of the listed
                        // enum values, followed by its user count and a \n\r break. An unmatched
                        // number still adds the count line, just without a label.
                        foreach (var item in license.License.MoudleLicense)
                        {
                            switch ((ZalvoLio.Frame.Const.SoftWareMoudle)item.MoudleNumber)
                            {
                                case ZalvoLio.Frame.Const.SoftWareMoudle.BJ_Moudle:
                                    moduleStr += "报价管理：";
                                    break;
                                case ZalvoLio.Frame.Const.SoftWareMoudle.CLHYSBGYP_Moudle:
                                    moduleStr += "OA：";
                                    break;
                                case ZalvoLio.Frame.Const.SoftWareMoudle.FW_Moudle:
                                    moduleStr += "服务管理：";
                                    break;
                                case ZalvoLio.Frame.Const.SoftWareMoudle.FY_Moudle:
                                    moduleStr += "费用管理：";
                                    break;
                                case ZalvoLio.Frame.Const.SoftWareMoudle.GSPT_Moudle:
                                    moduleStr += "公司平台：";
                                    break;
                                case ZalvoLio.Frame.Const.SoftWareMoudle.GZL_Moudle:
                                    moduleStr += "工作流：";
                                    break;
                                case ZalvoLio.Frame.Const.SoftWareMoudle.HD_Moudle:
                                    moduleStr += "活动管理：";
                                    break;
                                case ZalvoLio.Frame.Const.SoftWareMoudle.HT_Moudle:
                                    moduleStr += "合同管理：";
                                    break;
                                case ZalvoLio.Frame.Const.SoftWareMoudle.KH_Moudle:
                                    moduleStr += "客户管理：";
                                    break;
                                case ZalvoLio.Frame.Const.SoftWareMoudle.MB_Moudle:
                                    moduleStr += "目标管理：";
                                    break;
                                case ZalvoLio.Frame.Const.SoftWareMoudle.RC_Moudle:
                                    moduleStr += "日程管理：";
                                    break;
                                case ZalvoLio.Frame.Const.SoftWareMoudle.XS_Moudle:
                                    moduleStr += "销售管理：";
                                    break;
                                case ZalvoLio.Frame.Const.SoftWareMoudle.ZDYBB_Moudle:
                                    moduleStr += "自定义报表：";
                                    break;
                                default:
                                    break;
                            }
                            moduleStr += item.MoudleUserCount.ToString() + "用户\n\r";
                        }
                        break;
                    case "732":
                        this.tbProduct.Text = "任我行协同CRM大众S版";
                        break;
                    case "721":
                        this.tbProduct.Text = "任我行协同CRM云";
                        break;
                    case "722":
                        this.tbProduct.Text = "任我行协同CRM云S";
                        break;
                    default:
                        this.tbProduct.Text = "未知版本";
                        break;
                }
                // Groups and buttons are revealed only after a successful parse. The send button
                // starts disabled, and SetBtnSendRegInfoState then decides whether it may be used.
                SetContrlsStatus(true);
                this.btnSendRegInfo.Enabled = false;
                SetBtnSendRegInfoState(this.txtDogNo.Text);
            }
            catch (Exception ex)
            {
                SetContrlsStatus(false);
                ShowMsgError(ex.Message);
            }
        }
        /// <summary>
        /// Must run after Bind_Area, because SelectedValue picks among the rows of the bound area
        /// table.
        /// </summary>
        private void Bind_RegInfo()
        {
            //暂时没有保存数据的表，用设置保存数据
            cbArea.SelectedValue = OnlineRegister.Properties.Settings.Default.地区;
        }
        private void btnChoose_Click(object sender, EventArgs e)
        {
            // Only .sn files are offered, one at a time; cancelling the dialog leaves the current
            // license and fields untouched.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "授权文件 (*.sn)|*.sn";
            ofd.Multiselect = false;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                loadAuthFile(ofd.FileName);
            }
        }
        /// <summary>
        /// One switch for every group box and both action buttons; the file picker row stays
        /// visible either way.
        /// </summary>
        private void SetContrlsStatus(bool isVisible)
        {
            //注册提示
            groupBox6.Visible = isVisible;
            //公司信息
            groupBox1.Visible = isVisible;
            //软件负责人
            groupBox2.Visible = isVisible;
            //授权码
            groupBox4.Visible = isVisible;
            //法人信息
            groupBox5.Visible = isVisible;
            //购买信息
            groupBox3.Visible = isVisible;

            btnSendRegInfo.Visible = isVisible;
            btnGetResult.Visible = isVisible;
        }
        /// <summary>
        /// Sets the send button from the server's record for this dog number. Result code 1
        /// disables it, and any code other than 0 or 1 enables it. For code 0 the stored request is
        /// fetched: no row disables it. A row whose license dog number, user amount or auth code
        /// differs from the loaded file enables it. When all three match, the button is enabled
        /// only if the stored hardware fingerprint differs from this machine's.
        /// </summary>
        private void SetBtnSendRegInfoState(string dogno)
        {
            var result = ProductValidateManager.Instance().GetHardDogRegisterResultDogNo(dogno.Trim());
            if (result.ErrCode == 1)
            {
                btnSendRegInfo.Enabled = false;
            }
            else if (result.ErrCode == 0)
            {
                var dt = ProductValidateManager.Instance().GetRegisterRequestByDogNo(dogno.Trim(), 1);
                if (dt != null && dt.Tables.Count > 0 && dt.Tables[0].Rows.Count > 0)
                {
                    var row = dt.Tables[0].Rows[0];
                    var dbHardwareInfo = row["HandwareInfo"].ToString().Trim();
                    var dbAuthFileInfo = row["AuthFileInfo"].ToString().Trim();
                    var dbLicense = new ZalvoLioLicense<LicenseInfo>(false, dbAuthFileInfo);
                    var dbDogNo = dbLicense.License.dogNum.Trim();
                    var dbUserAmount = dbLicense.License.userAmount.ToString().Trim();
                    var dbAuthCode = dbLicense.License.authCode.Trim();
                    // All three values are compared as trimmed strings, so the user amount is
                    // compared as its ToString text, e.g. the number 5 against the box text "5".
                    if (this.txtDogNo.Text.Trim() == dbDogNo && this.tbOpCount.Text.Trim() == dbUserAmount && this.txAuthCode.Text.Trim() == dbAuthCode)
                    {
                        //注册信息都一致
                        var hardwareInfo = HardInfoUtility.GetFingerPrint().Trim();
                        if (dbHardwareInfo == hardwareInfo)
                        {
                            btnSendRegInfo.Enabled = false;
                        }
                        else
                        {
                            btnSendRegInfo.Enabled = true;
                        }
                    }
                    else
                    {
                        btnSendRegInfo.Enabled = true;
                    }
                }
                else
                {
                    btnSendRegInfo.Enabled = false;
                }
            }
            else
            {
                btnSendRegInfo.Enabled = true;
            }
        }
        private void ShowMsgSuccess(string msg)
        {
            MessageBox.Show(msg, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        private void ShowMsgError(string msg)
        {
            MessageBox.Show(msg, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        private void ShowMsgWarning(string msg)
        {
            MessageBox.Show(msg, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        /// <summary>
        /// Ends the whole application rather than only this form; the form has no control box, so
        /// this button is the visible way out.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }
        /// <summary>
        /// Trimmed text of a box; a box holding only spaces yields an empty string.
        /// </summary>
        private string GetText(TextBox tb)
        {
            return tb.Text.Trim();
        }
        /// <summary>
        /// Copies the form into a RegisterInfo, throwing instead of returning a partial model. A
        /// nonempty price must parse as a nonzero int, so both "12.5" and "0" raise the integer
        /// message. A user count that is not numeric makes Convert.ToInt32 throw.
        /// btnSendRegInfo_Click catches both and shows the message.
        /// </summary>
        private RegisterInfo GetModel()
        {
            RegisterInfo model = new RegisterInfo();
            model.Address = GetText(tbCpAddress);
            model.Agent = GetText(tbAgent);
            // Stores the area code column, such as "01", not the displayed name.
            model.Area = cbArea.SelectedValue.ToString();
            int tmpBuyPrice = 0;
            int.TryParse(tbBuyPrice.Text.Trim(), out tmpBuyPrice);
            if (tbBuyPrice.Text.Trim().Length > 0 && tmpBuyPrice == 0)
            {
                throw new Exception("购买价格请输入整数");
            }
            if (tbBuyPrice.Text.Trim().Length > 0)
            {
                // Reached only when the text parsed as a nonzero int above, so the decimal holds a
                // whole number.
                model.BuyPrice = Convert.ToDecimal(this.tbBuyPrice.Text);
            }
            if (dtpBuyTime.Text.Trim().Length > 0)
            {
                // The picker shows yyyy-MM-dd, so the parsed value carries no time of day.
                model.Buytime = Convert.ToDateTime(dtpBuyTime.Text);
            }
            model.DogSn = GetText(txtDogNo);
            model.DutyEmail = GetText(tbDutyEmail);
            model.DutyMobile = GetText(tbDutyMobile);
            model.DutyName = GetText(tbDutyName);
            model.DutyTel = GetText(tbDutyTel);
            model.EpName = GetText(txtCompanyName);
            model.FaEmail = GetText(tbFaEmail);
            model.FaMobile = GetText(tbFaMobile);
            model.FaName = GetText(tbFaName);
            model.FaTel = GetText(tbFaTel);
            model.Hangye = cbbHangye.Text;
            model.Linkman = GetText(tbLinkman);
            model.OpCount = Convert.ToInt32(tbOpCount.Text);
            model.Postcode = GetText(tbpostCode);
            model.Product = GetText(tbProduct);
            // RegCode is always empty and ZbNumber always the same constant text on this path.
            model.RegCode = "";
            model.Tel = GetText(txtCompanyTel);
            model.ZbNumber = "云端授权注册";
            model.Homepage = GetText(tbHompage);
            return model;
        }
        private void btnSendRegInfo_Click(object sender, EventArgs e)
        {
            try
            {
                string errMsg = "";
                // Validation failure returns before the button is disabled, so the user can fix
                // the field and retry.
                if (!CheckRegInfo(false))
                {
                    return;
                }
                // Disabled before the server call so a second click cannot send twice. It is
                // re-enabled on a failure result or an exception, and stays disabled after
                // success.
                btnSendRegInfo.Enabled = false;
                RegisterInfo model = GetModel();
                // Settings are saved before sending, so the entered values persist even when the
                // send fails.
                Save_RegInfo(model);
                int isSuccess = Send_RegInfo(model, out errMsg);
                if (isSuccess == 1)
                {
                    ShowMsgSuccess("操作成功，请稍后获取注册结果");
                }
                else
                {
                    ShowMsgWarning(errMsg);
                    btnSendRegInfo.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                ShowMsgError(ex.Message);
                btnSendRegInfo.Enabled = true;
            }
        }
        private void Save_RegInfo(RegisterInfo model)
        {
            // Only the area needs an explicit copy, because cbArea has no data binding. Save()
            // writes every setting, including the values the designer bindings have already pushed
            // into Settings.Default from the other fields.
            OnlineRegister.Properties.Settings.Default.地区 = cbArea.SelectedValue.ToString();
            OnlineRegister.Properties.Settings.Default.Save();
        }
        private void Bind_Area()
        {
            // Each entry is "code,name"; the code becomes the combo's value and is what
            // Settings.Default and RegisterInfo store.
            string[] strArea = { 
              "01,四川",   
              "02,重庆",   
              "03,广东",   
              "04,广西",   
              "05,海南",   
              "06,福建",  
              "07,湖北",   
              "09,辽宁",  
              "10,吉林",   
              "11,黑龙江", 
              "12,北京",   
              "13,天津",  
              "14,河北",   
              "15,内蒙古",
              "16,山东",  
              "17,江苏",  
              "18,浙江",  
              "19,上海",  
              "20,安徽",  
              "21,江西",  
              "22,河南",  
              "23,湖南",   
              "24,云南",   
              "25,贵州",   
              "26,青海",   
              "27,西藏",   
              "28,新疆",   
              "29,陕西",
              "30,甘肃",   
              "31,宁夏",   
              "32,山西",   
               };
            DataTable dt = new DataTable(); dt.Columns.Add("code", typeof(string)); dt.Columns.Add("name", typeof(string));
            for (int i = 0; i < strArea.Length; i++)
            {
                // Splitting on the comma turns "01,四川" into code "01" and name "四川".
                dt.Rows.Add(strArea[i].Split(',')[0], strArea[i].Split(',')[1]);
            }
            cbArea.DisplayMember = "name";
            cbArea.ValueMember = "code";
            // DisplayMember and ValueMember are set before DataSource so the combo binds to the
            // named columns as soon as it gets its rows.
            cbArea.DataSource = dt;
        }

        /// <summary>
        /// 发送注册信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="errMsg"></param>
        /// <returns>1:发送成功</returns>
        private int Send_RegInfo(RegisterInfo model, out string errMsg)
        {
            //获取硬件信息
            string hardwareInfo = HardInfoUtility.GetFingerPrint();
            // The license file is read again from the path in txFile and sent whole as text,
            // alongside the hardware fingerprint.
            string authFileInfo = System.IO.File.OpenText(this.txFile.Text).ReadToEnd();
            // IsSoft is set true on every request; BuyPrice is converted from the model's decimal
            // to double.
            ZalvoLio.Frame.Const.ProductRegisterInfo prodRegInfo = new ZalvoLio.Frame.Const.ProductRegisterInfo
            {
                CompanyName = model.EpName,
                Address = model.Address,
                PostCode = model.Postcode,
                Industry = model.Hangye,
                Area = model.Area,
                Hompage = model.Homepage,
                DutyName = model.DutyName,
                DutyTel = model.DutyTel,
                DutyEmail = model.DutyEmail,
                DutyMobile = model.DutyMobile,
                FaName = model.FaName,
                FaTel = model.FaTel,
                FaEmail = model.FaEmail,
                FaMobile = model.FaMobile,
                DogNo = model.DogSn,
                OpCount = model.OpCount,
                Agent = model.Agent,
                BuyTime = model.Buytime,
                BuyPrice = Convert.ToDouble(model.BuyPrice),
                Linkman = model.Linkman,
                CompanyTel = model.Tel,
                HandwareInfo = hardwareInfo,
                AuthFileInfo = authFileInfo,
                IsSoft=true
            };
            return ProductValidateManager.Instance().ProductRegister(prodRegInfo, out errMsg);
        }
        /// <summary>
        /// Returns true when the box has non-whitespace text. Otherwise it shows a "cannot be
        /// empty" message naming the field by the box's Tag, and returns false.
        /// </summary>
        private bool AlertIsNull(TextBox tb)
        {
            if (tb.Text.Trim().Length == 0)
            {
                MessageBox.Show(tb.Tag + "不能为空！",
                    "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so the user sees one message
        /// at a time. Homepage, buy price and buy time are not checked here; the price is checked
        /// later in GetModel.
        /// </summary>
        private bool CheckRegInfo(bool checkReCode)
        {
            if (!AlertIsNull(txtCompanyName)) return false;
            if (!AlertIsNull(tbCpAddress)) return false;
            if (!AlertIsNull(tbpostCode)) return false;
            if (this.cbbHangye.SelectedIndex == -1) { ShowMsgWarning("请选择行业！"); return false; }
            if (this.cbArea.SelectedIndex == -1) { ShowMsgWarning("请选择地区！"); return false; }
            if (!AlertIsNull(tbDutyName)) return false;
            if (!AlertIsNull(tbDutyTel)) return false;
            if (!AlertIsNull(tbDutyEmail)) return false;
            if (!AlertIsNull(tbDutyMobile)) return false;
            if (!AlertIsNull(tbFaName)) return false;
            if (!AlertIsNull(tbFaTel)) return false;
            if (!AlertIsNull(tbFaEmail)) return false;
            if (!AlertIsNull(tbFaMobile)) return false;
            if (!AlertIsNull(tbProduct)) return false;
            if (!AlertIsNull(this.tbOpCount)) return false;
            int useramount = 0;
            int.TryParse(this.tbOpCount.Text.Trim(), out useramount);
            // A user count that parses to 0, or does not parse at all, is accepted only for dog
            // numbers starting with 716, whose counts come per module.
            if (useramount == 0 && this.txtDogNo.Text.Substring(0, 3) != "716")
            { ShowMsgWarning("用户数必须是正整数"); return false; }
            if (!AlertIsNull(this.txtDogNo)) return false;
            if (!AlertIsNull(this.tbAgent)) return false;
            if (!AlertIsNull(this.tbLinkman)) return false;
            if (!AlertIsNull(this.txtCompanyTel)) return false;
            return true;
        }
        private void btnGetResult_Click(object sender, EventArgs e)
        {
            // Disabled while querying. After result code 0 the message is shown and the button
            // stays disabled; any other code or an exception shows the error and re-enables it for
            // another try.
            btnGetResult.Enabled = false;
            try
            {
                var result = ProductValidateManager.Instance().GetHardDogRegisterResultDogNo(this.txtDogNo.Text.Trim());
                if (result.ErrCode == 0)
                {
                    this.txRegResult.Text = result.ErrMsg;
                }
                else
                {
                    this.txRegResult.Text = result.ErrMsg;
                    ShowMsgError(result.ErrMsg);
                    btnGetResult.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                this.txRegResult.Text = ex.Message;
                ShowMsgError(ex.Message);
                btnGetResult.Enabled = true;
            }
        }

        private void lkShowModules_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Shows the module list built in loadAuthFile; the link is visible only after a 716
            // license has loaded.
            MessageBox.Show(moduleStr);
        }


    }
}
