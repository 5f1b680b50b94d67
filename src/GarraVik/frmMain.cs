/*
 * An otherwise empty form that only sets its name and caption.
 */
using System.Windows.Forms;

namespace GarraVik {
    public class frmMain : Form {
        public frmMain() {
            this.Name = "frmMain";
            this.Text = "GarraVik";
        }
    }
}
