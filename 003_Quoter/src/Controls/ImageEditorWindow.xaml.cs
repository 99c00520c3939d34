/*
 * Opens a copy of a BitmapImage in the Telerik bitmap editor as a modal dialog and, on Apply,
 * returns the edited result as a new BitmapImage. EditImage is the entry point: it builds the
 * window, shows it modally and returns EditedImage only when the dialog ends with true, showing a
 * warning and returning null on any failure. The source bytes back the editor's RadBitmap through
 * a MemoryStream that lives until OnClosed disposes it. Apply exports the editor's current image
 * as PNG and decodes it back. A 150 ms timer polls the active tool so that each new canvas-resize
 * session starts with a white background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO;
using Telerik.Windows.Controls;
using Telerik.Windows.Media.Imaging;
using Telerik.Windows.Media.Imaging.FormatProviders;
using Telerik.Windows.Media.Imaging.Tools;

namespace Quoter.Controls;

/// <summary>
/// Dialog wrapper around RadBitmapEditor so that edits can be reviewed and applied/cancelled together.
/// </summary>
public partial class ImageEditorWindow : Window
{
	/// <summary>
	/// Kept as a field so it can be disposed in OnClosed, after the editor is done with the
	/// RadBitmap built from it.
	/// </summary>
	private readonly MemoryStream _sourceStream;
	private readonly DispatcherTimer _canvasResizeSettingsTimer = new DispatcherTimer
	{
		Interval = TimeSpan.FromMilliseconds(150)
	};
	/// <summary>
	/// The CanvasResizeTool instance whose background has already been set, so later ticks don't
	/// overwrite a colour the user picks during that session.
	/// </summary>
	private object? _canvasResizeToolWithTransparentDefault;

	public BitmapImage? EditedImage { get; private set; }

	public ImageEditorWindow(BitmapImage sourceImage)
	{
		InitializeComponent();

		var sourceBytes = HelperFunctions.BytesFromImage(sourceImage);

		// Thrown from the constructor; EditImage catches it and shows its message box instead.
		if (sourceBytes is null || sourceBytes.Length == 0)
		{
			throw new ArgumentException("The image could not be loaded for editing.", nameof(sourceImage));
		}

		_sourceStream = new MemoryStream(sourceBytes);

		imageEditorUI.Image = new RadBitmap(_sourceStream);

		_canvasResizeSettingsTimer.Tick += CanvasResizeSettingsTimer_Tick;
		_canvasResizeSettingsTimer.Start();
	}

	public static BitmapImage? EditImage(BitmapImage sourceImage, Window? owner = null)
	{
		if (sourceImage is null) return null;

		try
		{
			var editor = new ImageEditorWindow(sourceImage)
			{
				Owner = owner ?? GetActiveOwner()
			};

			// ShowDialog returns false or null when the window closes without a successful Apply,
			// so cancelling yields null.
			return editor.ShowDialog() == true ? editor.EditedImage : null;
		}
		catch (Exception ex)
		{
			MessageBox.Show("The image could not be opened for editing.\r\n" + ex.Message,
				"Image Editor", MessageBoxButton.OK, MessageBoxImage.Warning);
			return null;
		}
	}

	protected override void OnClosed(EventArgs e)
	{
		_canvasResizeSettingsTimer.Stop();
		_canvasResizeSettingsTimer.Tick -= CanvasResizeSettingsTimer_Tick;
		_sourceStream?.Dispose();
		base.OnClosed(e);
	}

	private static Window? GetActiveOwner()
	{
		// Prefers whichever window is active and falls back to MainWindow; both can be null when
		// there is no running application.
		return Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive)
			?? Application.Current?.MainWindow;
	}

	/// <summary>
	/// Applies changes from the editor and closes the window, returning OK to the caller.
	/// </summary>
	private void ApplyButton_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			// Commits a tool still in progress so its pending change is part of the exported
			// image.
			if (imageEditorUI.ImageEditor?.ExecutingTool != null)
			{
				imageEditorUI.ImageEditor.CommitTool();
			}

			var editedBitmap = imageEditorUI.ImageEditor?.Image ?? imageEditorUI.Image;
			// Returning here leaves the dialog open with no result.
			if (editedBitmap is null) return;

			using var outputStream = new MemoryStream();

			var pngProvider = new PngFormatProvider();
			pngProvider.Export(editedBitmap, outputStream);

			EditedImage = HelperFunctions.ImageFromBytes(outputStream.ToArray());
			// Setting DialogResult closes the window; if decoding gave null it closes with false
			// and the caller receives null.
			DialogResult = EditedImage != null;
		}
		catch (Exception ex)
		{
			MessageBox.Show("The edited image could not be applied.\r\n" + ex.Message,
				"Image Editor", MessageBoxButton.OK, MessageBoxImage.Warning);
		}
	}

	private void CanvasResizeSettingsTimer_Tick(object? sender, EventArgs e)
	{
		var currentTool = imageEditorUI.ImageEditor?.ExecutingTool;
		// Any other tool, or none, clears the marker so the next canvas-resize session gets the
		// default again.
		if (currentTool is not CanvasResizeTool)
		{
			_canvasResizeToolWithTransparentDefault = null;
			return;
		}

		if (ReferenceEquals(_canvasResizeToolWithTransparentDefault, currentTool))
		{
			return;
		}

		var backgroundPicker = FindVisualChildren<RadColorPicker>(imageEditorUI)
			.FirstOrDefault(picker => picker.Name == "ColorPickerBackground");

		// The picker may not be in the visual tree yet; the marker stays unset, so the next tick
		// tries again.
		if (backgroundPicker is null)
		{
			return;
		}

		backgroundPicker.SelectedColor = Colors.White;
		_canvasResizeToolWithTransparentDefault = currentTool;
	}

	/// <summary>
	/// Walks the visual tree depth-first and lazily, so FirstOrDefault stops at the first match.
	/// </summary>
	private static IEnumerable<T> FindVisualChildren<T>(DependencyObject? parent) where T : DependencyObject
	{
		if (parent is null)
		{
			yield break;
		}

		var childCount = VisualTreeHelper.GetChildrenCount(parent);
		for (var i = 0; i < childCount; i++)
		{
			var child = VisualTreeHelper.GetChild(parent, i);

			if (child is T typedChild)
			{
				yield return typedChild;
			}

			foreach (var descendant in FindVisualChildren<T>(child))
			{
				yield return descendant;
			}
		}
	}

}
