/*
 * Pairs a tag view model with a stage board filter, as a plain holder with no behaviour of its
 * own.
 */
using Quoter.DashBoard.Widgets.StageBoard;
using Quoter.Extensions;
using Telerik.Windows.Data;
using Quoter.Tags;
using Newtonsoft.Json;
using Microsoft.Win32;
using DataObjects.Web;
using DataObjects;

namespace Quoter.DashBoard.Widgets.StageBoard
{
	public class TagFilterSourceItem
	{
		public TagViewModel Tag { get; set; }
		public StageBoardFilter Filter { get; set; }
	}
}
