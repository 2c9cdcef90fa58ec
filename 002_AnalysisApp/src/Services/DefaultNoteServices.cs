/*
 * Fills a context menu with note texts. It adds one item per line of notify.txt in
 * Program.DefaultPath when that file exists, and otherwise the built-in phrases in list.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace AnalysisApp.Services
{
   
    class DefaultNoteServices
    {
        private ContextMenuStrip cmsSzukaj;

        /// <summary>
        /// Fallback note texts, added in this order; they are used only when notify.txt is missing.
        /// </summary>
        private String[] list =
        {
            "Cena znajduje sie w strefie korekty 1:1 (MOB)",
            "Cena znajduje sie w strefie korekty 1:1 (ATM)",
            "Cena zbliża sie do strefy 1:1 (MOB)",
            "Cena zbliża sie do strefy 1:1 (ATM)",
            "Cena znajduje sie w strefie DD",
            "Cena zbliża sie do strefy DD",
            "Rynek zbliża się do poziomu 38,2% po OVB",
            "Rynek znajduje się na poziomie 38.2% po OVB",
            "Rynek zbliża się do poziomu 50% po OVB",
            "Rynek znajduje się na poziomie 50% po OVB.",
            "Rynek zbliża się do poziomu 61,8% po OVB",
            "Rynek znajduje się na poziomie 61,8% po OVB",
            "Rynek zbliża się do poziomu 70,7 po OVB",
            "Rynek znajduje się na poziomie 70,7% po OVB",
            "Rynek znajduje się na głębokiej fali A po OVB",
            "Rynek znajduje się na klastrze dla korekty pędzącej",
            "Rynek znajduje się na klastrze dla korekty nieregularnej",
            "Rynek znajduje się na klastrze dla korekty prostej",
            "Rynek znajduje się na klastrze dla korekty płaskiej"
        };

        /// <summary>
        /// Items are appended to whatever the menu already holds, so constructing twice adds the
        /// texts twice.
        /// </summary>
        public DefaultNoteServices(ContextMenuStrip cmsSzukaj)
        {
            var fileName = Path.Combine(Program.DefaultPath, "notify.txt");
            if (File.Exists(fileName))
            {
                using (StreamReader sr = File.OpenText(fileName))
                {
                    string line = "";
                    // Each line becomes one item as read, blank lines included; an empty file adds
                    // nothing and does not fall back to list.
                    while ((line = sr.ReadLine()) != null)
                    {
                        cmsSzukaj.Items.Add(line);
                    }
                }
            }
            else
            {
                this.cmsSzukaj = cmsSzukaj;
                foreach (var note in list) cmsSzukaj.Items.Add(note);
            }
        }
    }
}
