/*
 * Caches up to five shown forms keyed by title, so asking for a title again brings back the open
 * window instead of a new one. ShowForm adds entries and hooks FormClosed, whose handler removes
 * an entry when its form closes; ColseForm closes and empties them all.
 */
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
            // If the title is already cached, the form passed in is not shown; only its
            // WindowState is copied onto the cached one.
            var frm = formlist.FirstOrDefault(x => x.Title == title);
            if (frm == null)
            {
                frm = new FormInfo
                {
                    Form = form,
                    Title = title,
                    IsShow = false
                };

                form.Text = title;
                form.FormClosed += Form_FormClosed;
                formlist.Add(frm);
                //保留5个窗体
                if (formlist.Count> 5)
                {
                    // Adding a sixth entry closes the oldest; its FormClosed handler then removes
                    // it, bringing the count back to five.
                    formlist.ElementAt(0).Form.Close();
                }
            }
            if(!frm.IsShow)
            {
                frm.Form.Show();
                frm.IsShow = true;
            }
            frm.Form.WindowState = form.WindowState;
            frm.Form.Activate();
            return frm.Form;
           
        }

        //关闭所有窗体
        public static void ColseForm()
        {
            while (formlist.Count() > 0)
            {
                var form = formlist.FirstOrDefault();
                if (form.Form != null)
                {
                    form.Form.Close();
                }
                // Close normally removes the entry through Form_FormClosed already; this Remove
                // makes sure the loop still advances when it did not, such as for a null Form.
                formlist.Remove(form);
            }
        }

        private static void Form_FormClosed(object sender, FormClosedEventArgs e)
        {
            var form = sender as Form;
            if (formlist.Where(x => x.Form == form).Any())
            {
                var frm = formlist.FirstOrDefault(x => x.Form == form);
                formlist.Remove(frm);
            }
        }


    }

    /// <summary>
    /// 窗体信息
    /// </summary>
    class FormInfo
    {
        public Form Form { get; set; }
        public string Title { get; set; }
        public bool IsShow { get; set; }
    }
}
