/*
 * Filters and exports the symbol table shown in dataGridSIL. The Find button and the Enter key
 * both call FindText, which turns the search text and checked boxes into a RowFilter on the grid's
 * DataTable view and then updates the symbol count. Each rebinding restripes the rows, and the
 * export button writes every grid row to a CSV file the user picks.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Globalization;

using BrareLor;
using System.Security.Cryptography;

namespace velritix {
    public partial class SILForm : Form {
        public SILForm() {
            InitializeComponent();
        }

        private void btnFind_Click(object sender, EventArgs e) {
            FindText();
        }

        /// <summary>
        /// Prepares text for a quoted LIKE literal. Each of * % [ ] is wrapped in brackets so it
        /// matches literally, and a single quote is doubled. For example, A*B becomes A[*]B and O'K
        /// becomes O''K. Null yields an empty string.
        /// </summary>
        private static string EscapeFilterValue(string value) {
            StringBuilder sbEscaped = new StringBuilder();
            if (value == null) return string.Empty;
            foreach (char ch in value) {
                if (ch == '*' || ch == '%' || ch == '[' || ch == ']') {
                    sbEscaped.Append("[").Append(ch).Append("]");
                } else if (ch == '\'') {
                    sbEscaped.Append("''");
                } else {
                    sbEscaped.Append(ch);
                }
            }
            return sbEscaped.ToString();
        }

        /// <summary>
        /// Builds up to four groups joined by AND: the text fields joined by OR, the exchange flags
        /// joined by OR, the tradable test, and the index flags joined by OR. A group with nothing
        /// checked is left out. With PTT typed, SymbolName and Description checked, and SET and
        /// Tradable checked, the result is ((SymbolName like '%PTT%' or Description like '%PTT%')
        /// and (isSET='Y')) and (isTrd='Y' or isTrdTf='Y').
        /// </summary>
        private void FindText() {
            StringBuilder sb = new StringBuilder();
            string sFind = EscapeFilterValue(txtFind.Text);
            if (chkboxSymbolName.Checked) sb.Append("SymbolName like '%" + sFind + "%'");
            int iExchangeId = 0;
            // ExchangeID is a numeric compare, so it is added only when the raw, unescaped text
            // parses as an integer.
            if (chkboxExchangeID.Checked && int.TryParse(txtFind.Text, out iExchangeId)) {
                if (sb.Length > 0) {
                    sb.Append(" or ");
                }
                sb.Append("ExchangeID = " + iExchangeId.ToString(CultureInfo.InvariantCulture));
            }
            if (chkboxAssetClass.Checked) {
                if (sb.Length > 0) {
                    sb.Append(" or ");
                }
                sb.Append("AssetClass like '%" + sFind + "%'");
            }
            if (chkboxDescription.Checked) {
                if (sb.Length > 0) {
                    sb.Append(" or ");
                }
                sb.Append("Description like '%" + sFind + "%'");
            }
            if (sb.Length > 0) {
                sb.Insert(0, "(");
                sb.Append(")");
            }
            StringBuilder sb3 = new StringBuilder();
            if (chkboxSET.Checked) sb3.Append("isSET='Y'");
            if (chkboxMAI.Checked) {
                if (sb3.Length > 0) sb3.Append(" or ");
                sb3.Append("isMAI='Y'");
            }
            if (chkboxTFEX.Checked) {
                if (sb3.Length > 0) sb3.Append(" or ");
                sb3.Append("SecurityType='v'");
            }
            if (sb.Length > 0) {
                if (sb3.Length > 0) sb.Append(" and (" + sb3.ToString() + ")");
            } else {
                sb.Append(sb3.ToString());
            }

            // Wrapping here keeps the OR terms of the first two groups together before the
            // tradable and index groups are joined with AND.
            if (sb.Length > 0) {
                sb.Insert(0, "(");
                sb.Append(")");
            }

            if (chkboxTradable.Checked) {
                if (sb.Length > 0) {
                    sb.Append(" and (isTrd='Y' or isTrdTf='Y')");
                } else {
                    sb.Append("(isTrd='Y' or isTrdTf='Y')");
                }
            }

            StringBuilder sb2 = new StringBuilder();
            if (chkboxSET100.Checked) sb2.Append("isSET100='Y'");
            if (chkboxSET50.Checked) {
                if (sb2.Length > 0) sb2.Append(" or ");
                sb2.Append("isSET50='Y'");
            }
            if (chkboxSETCLMV.Checked) {
                if (sb2.Length > 0) sb2.Append(" or ");
                sb2.Append("isSETCLMV='Y'");
            }
            if (chkboxSETHD.Checked) {
                if (sb2.Length > 0) sb2.Append(" or ");
                sb2.Append("isSETHD='Y'");
            }
            if (chkboxSETWB.Checked) {
                if (sb2.Length > 0) sb2.Append(" or ");
                sb2.Append("isSETWB='Y'");
            }
            if (chkboxSSET.Checked) {
                if (sb2.Length > 0) sb2.Append(" or ");
                sb2.Append("isSSET='Y'");
            }
            if (chkboxSETESG.Checked) {
                if (sb2.Length > 0) sb2.Append(" or ");
                sb2.Append("isSETESG='Y'");
            }
            if (sb.Length > 0) {
                if (sb2.Length > 0) sb.Append(" and (" + sb2.ToString() + ")");
            } else if (sb2.Length > 0) {
                sb.Append("(" + sb2.ToString() + ")");
            }

            // When no term was built, the previous RowFilter stays in place. Both lines expect
            // DataSource to be a DataTable; anything else makes the cast yield null. The count
            // uses group separators, so 1234 rows read 1,234 Symbol(s).
            if (sb.Length > 0) (dataGridSIL.DataSource as DataTable).DefaultView.RowFilter = sb.ToString();
            lblTotalSymbol.Text = (dataGridSIL.DataSource as DataTable).DefaultView.Count.ToString("#,##0") + " Symbol(s)";
        }

        /// <summary>
        /// Enter in the search box runs the same search as the Find button.
        /// </summary>
        private void txtFind_KeyPress(object sender, KeyPressEventArgs e) {
            if (e.KeyChar == '\r') {
                FindText();
            }
        }

        /// <summary>
        /// Paints rows 0, 2, 4 and so on light yellow after each binding, so the striping follows
        /// the rows currently shown.
        /// </summary>
        private void dataGridSIL_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e) {
            int iIndex = 0;
            foreach (DataGridViewRow dr in dataGridSIL.Rows) {
                if (iIndex % 2 == 0) dr.DefaultCellStyle.BackColor = System.Drawing.Color.LightYellow;
                iIndex++;
            }
        }

        /// <summary>
        /// The whole CSV is built before the dialog opens. It has a quoted header of column names,
        /// then one quoted, comma-joined line per row, each ended by CRLF. Cancelling discards it.
        /// </summary>
        private void btnExport2CSV_Click(object sender, EventArgs e) {
            if(dataGridSIL.Rows.Count == 0) return;
            StringBuilder sb = new StringBuilder();
            int iColumnIndex = 0;

            foreach (DataGridViewColumn dc in dataGridSIL.Columns) {
                sb.Append("\"" + dc.Name + "\"");
                if (iColumnIndex < dataGridSIL.Columns.Count - 1)
                    sb.Append(",");
                iColumnIndex++;
            }
            sb.Append("\r\n");
            foreach (DataGridViewRow dr in dataGridSIL.Rows) {
                for (iColumnIndex = 0; iColumnIndex < dataGridSIL.Columns.Count; iColumnIndex++) {
                    sb.Append(string.Format("\"{0}\"", dr.Cells[iColumnIndex].Value));
                    if (iColumnIndex < dataGridSIL.Columns.Count - 1) sb.Append(",");
                }
                sb.Append("\r\n");
            }

            SaveFileDialog s = new SaveFileDialog();
            s.FileName = string.Format("{0}_{1}.csv", "SIL", System.DateTime.Now.ToString("yyyyMMddHHmmss"));
            s.OverwritePrompt = true;
            s.Title = "Save SIL Cache to file";

            if (s.ShowDialog() == DialogResult.OK) {
                StreamWriter sw = null;

                try {
                    // Passing false overwrites an existing file. Any failure is shown in a message
                    // box, and finally closes whatever writer was opened.
                    sw = new StreamWriter(s.FileName, false);
                    sw.Write(sb.ToString());
                } catch (Exception ex) {
                    MessageBox.Show(ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                } finally {
                    if (sw != null) sw.Close();
                }
            }
        }
    }
}
