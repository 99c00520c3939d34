/*
 * Drop outcomes given as the binary values 1 and 2, so each uses its own bit.
 */
using Prism.Events;
using System.Runtime.CompilerServices;

namespace Quoter.GenericDragDrop
{
    public enum DropState
    {
        CanDrop = 0b_0000_0001/*1*/, CannotDrop = /*2*/0b_0000_0010
    }
}
