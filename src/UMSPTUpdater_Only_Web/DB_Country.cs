/*
 * Parses "id,name,url" lines into country entries kept in one static list, which each Load
 * replaces as a whole.
 */
namespace UMSPTUpdater_Only_Web
{
    using System;
    using System.Collections.Generic;

    public class DB_Country
    {
        public static List<DB_Country> List = new List<DB_Country>();

        public int Id;
        public string Name;
        public string Url;

        /// <summary>
        /// Loads the list from the country list text, one "id,name,url" a line.
        /// </summary>
        public static void Load(string text)
        {
            List<DB_Country> list = new List<DB_Country>();
            foreach (string line in text.Split('\n'))
            {
                string[] parts = line.Trim().Split(',');
                // Lines that don't split into exactly three fields, blank ones included, are
                // skipped. A non-numeric id makes int.Parse throw before List is replaced, so the
                // old list stays.
                if (parts.Length == 3)
                {
                    list.Add(new DB_Country { Id = int.Parse(parts[0]), Name = parts[1], Url = parts[2] });
                }
            }
            List = list;
        }

        /// <summary>
        /// ListBox displays items through ToString, so the picker shows the name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
