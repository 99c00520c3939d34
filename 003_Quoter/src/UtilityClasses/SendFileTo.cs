/*
 * Collects recipients and attachment paths, then hands them to the mail program through Simple
 * MAPI. Send copies both lists into unmanaged arrays of MAPI structures, passes them inside a
 * MapiMessage to MAPISendMail, and frees every array in its finally block. The recipient and
 * attachment lists are never cleared, so each send includes everything added so far.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace SendFileTo
{
    /// <summary>
    /// Hands a message with recipients and attached files to the user's default mail program
    /// through Simple MAPI (MAPISendMail in MAPI32.DLL), which opens it in that program's compose
    /// window for the user to check and send.
    /// </summary>
    public class MAPI
    {
        /// <summary>
        /// The flags let MAPI show a sign-in prompt, open the compose dialog, and return without
        /// waiting when the dialog is modeless; MAPI_TO marks a recipient as a To recipient.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG_MODELESS = 0x00000004;
        private const int MAPI_DIALOG = 0x00000008;
        private const int MAPI_TO = 1;

        /// <summary>
        /// These lists persist across sends, so a second send repeats the earlier recipients and
        /// attachments.
        /// </summary>
        private readonly List<string> m_Recipients = new List<string>();
        private readonly List<string> m_Attachments = new List<string>();

        public void AddRecipientTo(string email)
        {
            // Blank addresses are skipped and the rest are trimmed.
            if (!string.IsNullOrWhiteSpace(email))
                m_Recipients.Add(email.Trim());
        }

        public void AddAttachment(string filePath)
        {
            if (!string.IsNullOrWhiteSpace(filePath))
                m_Attachments.Add(filePath);
        }

        /// <summary>
        /// Opens the mail program's compose window; with modeless the call returns while the window
        /// stays open. Returns the MAPI result code (0 is success).
        /// </summary>
        public int SendMailPopup(string subject, string body, bool modeless)
        {
            return Send(subject, body, MAPI_LOGON_UI | MAPI_DIALOG | (modeless ? MAPI_DIALOG_MODELESS : 0));
        }

        /// <summary>
        /// Opens the mail program's compose window and waits until the user has sent or closed it.
        /// </summary>
        public int SendMail(string subject, string body)
        {
            return SendMailPopup(subject, body, false);
        }

        private int Send(string subject, string body, int flags)
        {
            var message = new MapiMessage { subject = subject, noteText = body };
            // Each record holds the block, struct type, element size and count, so the finally
            // block can release every element and then the block.
            var allocated = new List<(IntPtr Block, Type Type, int Size, int Count)>();
            try
            {
                if (m_Recipients.Count > 0)
                {
                    var recipients = new List<object>();
                    foreach (string address in m_Recipients)
                        recipients.Add(new MapiRecipDesc { recipClass = MAPI_TO, name = address, address = "SMTP:" + address });
                    message.recips = AllocArray(recipients, typeof(MapiRecipDesc), allocated);
                    message.recipCount = recipients.Count;
                }

                if (m_Attachments.Count > 0)
                {
                    var files = new List<object>();
                    foreach (string path in m_Attachments)
                        files.Add(new MapiFileDesc { position = -1, path = path, name = Path.GetFileName(path) });
                    message.files = AllocArray(files, typeof(MapiFileDesc), allocated);
                    message.fileCount = files.Count;
                }

                // The session and parent window handles are zero; with no recipients or files the
                // pointers stay zero and the counts stay 0.
                return MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, flags, 0);
            }
            finally
            {
                // This also runs when the call throws, so no block leaks.
                foreach (var block in allocated)
                {
                    for (int i = 0; i < block.Count; i++)
                        Marshal.DestroyStructure(block.Block + i * block.Size, block.Type);
                    Marshal.FreeHGlobal(block.Block);
                }
            }
        }

        private static IntPtr AllocArray(List<object> items, Type type, List<(IntPtr, Type, int, int)> allocated)
        {
            int size = Marshal.SizeOf(type);
            // All elements share one contiguous block; with a size of 24, element 2 starts at byte
            // 48.
            IntPtr block = Marshal.AllocHGlobal(size * items.Count);
            for (int i = 0; i < items.Count; i++)
                Marshal.StructureToPtr(items[i], block + i * size, false);
            allocated.Add((block, type, size, items.Count));
            return block;
        }

        /// <summary>
        /// ANSI marshalling matches the CharSet of the structures below.
        /// </summary>
        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr lhSession, IntPtr ulUIParam, MapiMessage lpMessage, int flFlags, int ulReserved);

        /// <summary>
        /// Field order and types must match the native MapiMessage layout, because the struct is
        /// marshalled by position.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }
    }
}
