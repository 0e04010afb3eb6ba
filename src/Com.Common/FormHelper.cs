namespace Com.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// 窗体帮助类
    /// </summary>
    public class FormHelper
    {
        /// <summary>
        /// 窗体列表
        /// </summary>
        static List<FormInfo> formlist = new List<FormInfo>();

        /// <summary>
        /// 显示窗体
        /// </summary>
        /// <param name="form">窗体</param>
        /// <param name="title">窗体名称</param>
        public static Form ShowForm(Form form, string title)
        {
            var frm = formlist.FirstOrDefault(x => x.Title == title);
            if (frm == null)
            {
                frm = new FormInfo
                {
                    From = form,
                    Title = title,
                    IsShow = false
                };

                form.Text = title;
                form.FormClosed += Form_FormClosed;
                formlist.Add(frm);
                //保留5个窗体
                if (formlist.Count> 5)
                {
                    formlist.ElementAt(0).From.Close();
                }
            }
            if(!frm.IsShow)
            {
                frm.From.Show();
                frm.IsShow = true;
            }
            frm.From.WindowState = form.WindowState;
            frm.From.Activate();
            return frm.From;
           
        }

        //关闭所有窗体
        public static void ColseForm()
        {
            while (formlist.Count() > 0)
            {
                var form = formlist.FirstOrDefault();
                if (form.From != null)
                {
                    form.From.Close();
                }
                formlist.Remove(form);
            }
        }

        private static void Form_FormClosed(object sender, FormClosedEventArgs e)
        {
            var form = sender as Form;
            if (formlist.Where(x => x.From == form).Any())
            {
                var frm = formlist.FirstOrDefault(x => x.From == form);
                formlist.Remove(frm);
            }
        }


    }

    /// <summary>
    /// 窗体信息
    /// </summary>
    class FormInfo
    {
        public Form From { get; set; }
        public string Title { get; set; }
        public bool IsShow { get; set; }
    }
}
