/*
 * Describes the Google Drive integration through the base constructor's name, description and
 * fixed Guid, and points its image at a bundled logo resource.
 */
using System;

namespace Quoter.Plugins.GoogleDrive
{
    public class GoogleDriveItem : IntegrationItem
    {
        public GoogleDriveItem() : base("Google Drive",
            "Save your quote documents, attachments and memos to Google Drive folders in real-time",
            "", new Guid("bf4fca9b-86b1-42a4-a08d-d65ec783a558"))
        {
            ImageUri = Extensions.MyExtensions.ResourceUriFromPath("Plugins/GoogleDrive/google-drive-logo.png");
        }
    }
}
