/*
 * Declares an internal class with no members.
 */
using Microsoft.Win32.SafeHandles;
using System.Windows;
using Quoter.Tutor;

namespace Quoter.Tutor
{
  internal class TutorManager
  {
  }
}
