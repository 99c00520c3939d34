global using System.IO;
global using System.Windows;
