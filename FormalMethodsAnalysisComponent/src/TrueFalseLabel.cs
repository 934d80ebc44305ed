/*
 * A WinForms Label that shows a three-state bool? as text and colour: positive, negative or
 * unknown. A definite answer is shown in bold. Setting Value updates the label at once, and
 * validation re-applies it so edited strings or colours take effect.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace FormalMethodsAnalysisComponent
{
	class TrueFalseLabel : Label
	{
		public TrueFalseLabel()
		{
			PositiveString = "teljesül";
			NegativeString = "nem teljesül";
			UnknownString = "ismeretlen";
			PositiveColor = Color.ForestGreen;
			NegativeColor = Color.Red;
			UnknownColor = Color.Black;
		}

		/// <summary>
		/// Each DefaultValue matches the value set in the constructor, so the designer serializes
		/// the property only when it has been changed.
		/// </summary>
		[DefaultValue(typeof(Color), "ForestGreen")]
		public Color PositiveColor
		{
			get;
			set;
		}

		[DefaultValue(typeof(Color), "Red")]
		public Color NegativeColor
		{
			get;
			set;
		}

		[DefaultValue(typeof(Color), "Black")]
		public Color UnknownColor
		{
			get;
			set;
		}

		[DefaultValue("teljesül")]
		public string PositiveString
		{
			get;
			set;
		}

		[DefaultValue("nem teljesül")]
		public string NegativeString
		{
			get;
			set;
		}

		[DefaultValue("ismeretlen")]
		public string UnknownString
		{
			get;
			set;
		}


		private bool? value;
		public bool? Value
		{
			get
			{
				return value;
			}
			set
			{
				
				this.value = value;
				RefreshValue();
			}
		}

		/// <summary>
		/// null falls to the last branch and shows the unknown text in regular weight.
		/// </summary>
		private void RefreshValue()
		{
			if (value == true)
			{
				this.Text = PositiveString;
				this.ForeColor = PositiveColor;
				// A new Font is built from the current one with only the style changed.
				this.Font = new Font(Font, FontStyle.Bold);
			}
			else if (value == false)
			{
				this.Text = NegativeString;
				this.ForeColor = NegativeColor;
				this.Font = new Font(Font, FontStyle.Bold);
			}
			else
			{
				this.Text = UnknownString;
				this.ForeColor = UnknownColor;
				this.Font = new Font(Font, FontStyle.Regular);
			}

		}

		/// <summary>
		/// Re-applies the current value after validation so changed display properties show up.
		/// </summary>
		protected override void OnValidating(CancelEventArgs e)
		{
			base.OnValidating(e);
			
			RefreshValue();
		}

	}
}
