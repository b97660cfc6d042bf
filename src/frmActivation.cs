/*
 * The activation window: four key boxes, Submit, Cancel and a link to buy a key.
 */
using FontProject.Helpers;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FontProject
{
    /// <summary>
    /// Collects a four-part key and passes it to ActivationHelper.Activate, then shows the outcome
    /// in the status label. The window stays open whatever the result, so the user can retry or
    /// leave with Cancel; Enter triggers Submit and Escape triggers Cancel.
    /// </summary>
    public class frmActivation : Form
    {
        private readonly TextBox[] keys;
        private readonly Button submit = new Button();
        private readonly Label status = new Label();

        public frmActivation()
        {
            Text = "Activate";
            Icon = Properties.Resources.logo;
            ClientSize = new Size(440, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            BackgroundImage = Properties.Resources.Registration_form;
            BackgroundImageLayout = ImageLayout.Stretch;

            // The boxes sit 105 pixels apart and are 90 wide: the fourth (i = 3) starts at x = 335
            // and ends at 425, inside the 440-pixel client width.
            keys = Enumerable.Range(0, 4).Select(i => new TextBox { Bounds = new Rectangle(20 + i * 105, 30, 90, 24) }).ToArray();
            submit.Bounds = new Rectangle(220, 120, 100, 32);
            submit.Text = "Submit";
            submit.Image = Properties.Resources.Submit;
            // The four texts are passed in box order exactly as typed, and Activate runs on the UI
            // thread.
            submit.Click += (sender, e) => status.Text = ActivationHelper.Activate(keys[0].Text, keys[1].Text, keys[2].Text, keys[3].Text)
                ? "The product is activated." : "The product is not activated.";
            var cancel = new Button { Bounds = new Rectangle(330, 120, 90, 32), Text = "Cancel", Image = Properties.Resources.Cancel };
            cancel.Click += (sender, e) => Close();
            status.Bounds = new Rectangle(20, 70, 400, 24);
            var buyNow = new LinkLabel { Bounds = new Rectangle(20, 128, 100, 24), Text = "Buy Now" };
            buyNow.LinkClicked += (sender, e) => Process.Start(WebApiManager.buyNowUrl);

            Controls.AddRange(keys);
            Controls.AddRange(new Control[] { submit, cancel, status, buyNow });
            AcceptButton = submit;
            CancelButton = cancel;
        }
    }
}
