/*
 * Main window of the tool. One button builds a DogInfo, which reads the key during construction,
 * and lists what it found. A second button, hidden by the designer, writes a C2V update file and a
 * matching .key file holding the encrypted key id. Any exception from reading the key ends in a
 * single error box rather than a partial listing.
 */
using System;
using System.Windows.Forms;
using Aladdin.HASP;

namespace AladdinDogCheck
{
    public partial class FrmMain : Form
    {
        public FrmMain()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            try
            {

                // Built before the list is cleared, so if the constructor throws, the previous
                // results stay on screen.
                DogInfo doginfo = new DogInfo();
                lbInfos.Items.Clear();
                lbInfos.Items.Add("------------读狗开始----------------");
                lbInfos.Items.Add("狗号：" + doginfo.DogNO);
                lbInfos.Items.Add("注册信息：" + doginfo.RegIngo);
                lbInfos.Items.Add("使用信息：" + doginfo.UseIngo);
                lbInfos.Items.Add("产品：" + doginfo.Product);
                //T40133
                if (doginfo.DogNO.Substring(0, 3)==ProdutInfo.ProductinDit["任我行CRM模块产品"])
                {
                    lbInfos.Items.Add("包含模块：");
                    // MoudleInfo has one entry per module in feature-id order, so index i also
                    // indexes ProdutInfo.MoudleName.
                    for (int i = 0; i < doginfo.MoudleInfo.Length; i++)
                    {
                        if (doginfo.MoudleInfo[i])
                        {
                            // An expired flag of false is shown as valid; a perpetual module's
                            // date is null and prints as nothing.
                            lbInfos.Items.Add(ProdutInfo.MoudleName[i] + doginfo.MoudleUser[i].ToString() + "用户 授权" + (doginfo.MoudleExpired[i]==false?"有效":"无效") + " 授权类型：" + doginfo.MoudleLicense_type[i] + " 有效截止日期：" + doginfo.MoudleExpDate[i]);
                           
                        }
                    }
                }
                else
                {
                    // For other products the user count comes from the product record and the
                    // licence details come from feature 60000. If that feature is absent, type and
                    // date print empty and the licence shows as valid.
                    lbInfos.Items.Add("用户数：" + doginfo.UserCount.ToString() + " 授权" + (doginfo.Expired == false ? "有效" : "无效") + " 授权类型：" + doginfo.License_type + " 有效截止日期：" + doginfo.ExpDate);
                }


                if (doginfo.isValidateDog)
                {
                    lbInfos.Items.Add("软件狗合法");
                }
                else
                {
                    lbInfos.Items.Add("软件狗非法");
                }

                lbInfos.Items.Add("------------读狗完成----------------");
            }
            catch (Exception exc)
            {
                MessageBox.Show("读狗失败：" + exc.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
         
        }

        /// <summary>
        /// Creates the C2V text first and the encrypted key id second, stopping at the first
        /// failure, and writes files only when both succeeded.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                //create c2v
                bool isok = false;
                string c2v = crmHaspRunTime.GetUpdateInfo(ref isok);
                if (!isok)
                {
                    MessageBox.Show("读狗信息失败！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                string keyinfo ;
                if (!crmHaspRunTime.Encrypt(out keyinfo))
                {
                    MessageBox.Show("读狗信息失败！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The .key file goes next to the chosen C2V file with the same base name; for
                // example, out.c2v gives out.key.
                string fileKeyName = System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(saveFileDialog1.FileName),
                    System.IO.Path.GetFileNameWithoutExtension(saveFileDialog1.FileName) + ".key");

                // The && skips the key file when the C2V write fails, while a failed key write
                // still leaves the C2V file on disk.
                if (crmHaspRunTime.store_file(c2v, saveFileDialog1.FileName) && crmHaspRunTime.store_file(keyinfo, fileKeyName))
                {
                    MessageBox.Show("保存读狗信息文件成功！", "系统提示", MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("保存读狗信息文件失败！", "系统提示", MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }
    }
}
