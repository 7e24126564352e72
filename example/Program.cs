/*
 * Example run: creates the ex_note table if it is missing, saves two records through the ex_note
 * ActiveRecord, and reloads the second by its key. It then counts the rows, lists those with more
 * than 4 stars, and prints generated ActiveRecord source. Finally it evaluates a VB script with
 * the loaded record in its context and prints preview code for the table.
 */
using System;
using System.Data;
using NDO;
using NDO.Shell;
using NDO.Tools;

namespace Example
{
    /// <summary>
    /// An ActiveRecord named after its table.
    /// </summary>
    public class ex_note : ActiveRecord
    {
    }

    /// <summary>
    /// One short run through the library's jobs on the database that App.config names.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            INDOManager mgr = NDOManager.Instance;
            mgr.CreateStatement("CREATE TABLE IF NOT EXISTS ex_note (id INT AUTO_INCREMENT PRIMARY KEY,"
                + " title VARCHAR(40) NOT NULL, stars INT NOT NULL DEFAULT 0)").Update();

            ex_note first = new ex_note();
            first["title"] = "first";
            first["stars"] = 3;
            first.Save();
            ex_note second = new ex_note();
            second["title"] = "second";
            second["stars"] = 5;
            second.Save();

            ex_note loaded = new ex_note();
            loaded.LoadByKey(second.ID);
            Console.Write(loaded.Inspect(false));
            Console.WriteLine("notes: " + mgr.CreateQuery("ex_note").Count());
            foreach (DataRow row in mgr.CreateQuery("ex_note").Where(Ex.GreatThan("stars", 4)).GetDataTable().Rows)
                Console.WriteLine("more than 4 stars: " + row["id"] + " " + row["title"]);

            Console.WriteLine(new ARBuilder().Create("ex_note", "Example.Model", "Note"));

            ScriptShell shell = new ScriptShell();
            shell.Context["note"] = loaded;
            // The script reaches the record through the name it was given in shell.Context and
            // returns a string; \n separates its VB lines.
            Console.WriteLine(shell.Invoke("Dim stars As Integer = CInt(note(\"stars\"))\nReturn note(\"title\") & \" has \" & stars & \" stars\""));

            Console.WriteLine(Generator.Instance.GeneratePreviewCode(new string[] { "ex_note" }));
        }
    }
}
