/*
 * Wraps a Stage model for grid binding: Sort, closure percent and colour are read from and written
 * straight into the Stage, with change notifications raised for the paired properties. A
 * parameterless instance starts from a default stage with the unassigned status, which
 * ValidateForSave rejects until a real status is chosen.
 */
using SytaBex.Models;
using System;
using System.Windows.Media;

namespace Quoter.StagesSetup
{
	public class StageViewModel : ViewModel
	{
		internal const string UnassignedStatus = "--unassigned--";

		public Stage Stage { get; set; } = new Stage
		{
			Name = "New Stage",
			ClosurePercent = 10,
			HelpText = "This is a new stage",
			Color = Colors.DimGray.ToString(),
			MainStatus = UnassignedStatus
		};

		public StageViewModel() { }

		public StageViewModel(Stage stage)
		{
			this.Stage = stage;
		}

		public int Sort
		{
			get { return Stage.Sort; }
			set { SetValueIfChanged(Stage.Sort, value, v => Stage.Sort = v, nameof(Sort)); }
		}

		public bool HasClosurePercent
		{
			// might seem odd but this Vm deals just with a boolean too make binding easier

			set
			{
				// Switching on keeps an existing percentage and only supplies 10 when none is set;
				// switching off clears it.
				if (value && !Stage.ClosurePercent.HasValue)
				{
					this.ClosurePercent = 10;
				}
				else if (!value)
				{
					this.ClosurePercent = null;
				}

				RaisePropertyChanged("HasClosurePercent");
				RaisePropertyChanged("ClosurePercent");
			}

			get { return Stage.ClosurePercent.HasValue; }
		}

		public int? ClosurePercent
		{
			get
			{
				return (int?)Stage.ClosurePercent;
			}

			set
			{
				SetValueIfChanged(Stage.ClosurePercent, value, v => Stage.ClosurePercent = v, nameof(ClosurePercent));
				RaisePropertyChanged("HasClosurePercent");
			}
		}

		public Brush ColourBrush
		{
			get
			{
				return new SolidColorBrush(Colour);
			}

			set
			{
				// The setter expects a SolidColorBrush, since other brush types fail the cast.
				Colour = ((SolidColorBrush)value).Color;
				RaisePropertyChanged("ColourBrush");
			}
		}

		public Color Colour
		{
			get
			{
				try
				{
					// The stored colour string is parsed on every read, and a missing or
					// unparsable value falls back to DimGray; ColourBrush builds a new brush from
					// this each time.
					return (Color)ColorConverter.ConvertFromString(Stage.Color); ;
				}
				catch (Exception)
				{
					return Colors.DimGray;
				}

			}
			set
			{
				Stage.Color = value.ToString();
				RaisePropertyChanged("Colour");
				RaisePropertyChanged("ColourBrush");
			}
		}
	}

}
