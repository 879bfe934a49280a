/*
 * Stores a subclass's public fields in a text file as name=value lines and reads them back by
 * reflection. Save writes the text built by ToString. If the file is missing, Load first writes it
 * from the current values, then parses each line back into its field.
 */
namespace Libs {
    using System;
    using System.Reflection;
    using System.IO;

    public class Settings {
        public void Save(string path) {
            string data = this.ToString();

            // Create then Close leaves an empty file at the path before the text is written.
            File.Create(path).Close();
            File.WriteAllText(path, data);
        }

        public void Load(string path) {
            if (!File.Exists(path))
                Save(path);

            foreach (string line in File.ReadAllLines(path)) {
                // For a line such as Port=8000, vals is {"Port", "8000"} and only the first two
                // parts are used. A line with no '=' has no vals[1], so indexing it throws.
                string[] vals = line.Split('=');

                // GetField matches only a public field with exactly this name. If no field
                // matches, field is null and the next lines throw.
                FieldInfo field = this.GetType().GetField(vals[0]);
                // ChangeType turns the text into the field's own type, so "8000" read into an int
                // field gives 8000.
                object val = Convert.ChangeType(vals[1], field.FieldType);
                field.SetValue(this, val);
            }
        }

        public override string ToString() {
            string data = String.Empty;

            foreach (FieldInfo field in this.GetType().GetFields()) {
                object value = field.GetValue(this);
                string name = field.Name;

                // A field named In is never written, so a file made by Save never sets it on Load.
                if (name == "In") // the static instance
                    continue;

                data += name + "=" + value + Environment.NewLine;
            }

            return data;
        }
    }
}
