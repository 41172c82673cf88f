using System;

namespace ShapeSlasher
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (SSGame game = new SSGame())
            {
                try { game.Run(); }
                catch (Exception e) { Microsoft.VisualBasic.Interaction.MsgBox("Sorry, the game has encountered a problem:\n\n-\n" + e.Message + "\n-\n\n\n\nException details follow:\n" + e.ToString(), Microsoft.VisualBasic.MsgBoxStyle.Information, "Shape Slasher"); }
            }
        }
    }
#endif
}
