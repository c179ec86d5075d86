/*
 * On form load, fills one of four SQL templates with the report period and an optional address
 * filter, then passes the query and a column caption to GetSummaryReport when isTNM is set or to
 * GetSummaryReport1 otherwise. The type field selects the grouping: one value uses the aimag
 * templates, and any other value uses the nasology templates with the address filter.
 */
using System;
using System.Windows.Forms;

namespace SmartCancerWindows.Forms.CrystalForms
{
    public partial class EMT3034 : System.Windows.Forms.Form
    {
        private void EMT3034_Load(object sender, System.EventArgs e)
        {
            try
            {
                string query, queryAdd;
                if (isTNM)
                {
                    if (type == "Аймгаар")
                    {
                        // Passing "{0}" as the first argument writes a literal {0} back into the
                        // query, so the receiving method can fill that slot later. The begin and
                        // end dates become yyyy-MM-dd text.
                        query = string.Format(queryAimag, "{0}", begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
                        GetSummaryReport("Аймгийн нэр", query);
                    }
                    else
                    {
                        queryAdd = string.Empty;
                        // An aimag value of "0" adds no WHERE clause, so every address is
                        // included.
                        if (aimag != "0")
                        {
                            // A value with a dot, such as "A.B", is compared with aimag and sum
                            // joined by '.'. Any other value matches the aimag column alone.
                            // Single quotes are doubled inside the literal.
                            if (aimag.Contains("."))
                               queryAdd = string.Format(" WHERE AM5.AddrAimag+'.'+AM5.AddrSum = '{0}'", aimag.Replace("'", "''"));
                            else queryAdd = string.Format(" WHERE AM5.AddrAimag = '{0}'", aimag.Replace("'", "''"));  
                        }
                            query = string.Format(queryNasology, "{0}", begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"),queryAdd);
                        GetSummaryReport("Өвчний нэршил /ӨОУА-10/", query);
                    }
                }
                else
                {
                    if (type == "Аймгаар")
                    {
                        query = string.Format(queryAimag1, "{0}", begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"));
                        GetSummaryReport1("Аймгийн нэр", query);
                    }
                    else
                    {
                        queryAdd = string.Empty;
                        if (aimag != "0")
                        {
                            if (aimag.Contains("."))
                                queryAdd = string.Format(" WHERE AM5.AddrAimag+'.'+AM5.AddrSum = '{0}'", aimag.Replace("'", "''"));
                            else queryAdd = string.Format(" WHERE AM5.AddrAimag = '{0}'", aimag.Replace("'", "''"));  
                        }
                        query = string.Format(queryNasology1, "{0}", begin.ToString("yyyy-MM-dd"), end.ToString("yyyy-MM-dd"), queryAdd);
                        GetSummaryReport1("Өвчний нэршил /ӨОУА-10/", query);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the query or the report only shows its message, and
                // the form stays open.
                MessageBox.Show(ex.Message);
            }

        }
    }
}
