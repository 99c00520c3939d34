global using System.IO;
global using System.Windows;
global using System.Windows.Data;
global using System.Windows.Input;
