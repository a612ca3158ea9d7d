using System;

// Does Unity's part for the scripts of src/: starts the app, then reads one command a line.
Host.Start();
string line;
while ((line = Console.ReadLine()) != null)
{
    Host.Run(line);
}
