using System;

namespace Com.Velderio.SimpleHostile.Start
{
    public static class Program
    {
        // Boots the menu, then runs one command a line from stdin until end of input or Application.Quit.
        public static void Main()
        {
            Scenes.Boot();
            var commands = new Commands(Console.Out);
            string line;
            while (!commands.Quit && (line = Console.ReadLine()) != null)
            {
                commands.Run(line);
            }
        }
    }
}
