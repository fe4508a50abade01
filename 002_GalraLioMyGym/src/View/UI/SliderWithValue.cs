/*
 * Mirrors a slider's value into a text label with a unit suffix, in both play mode and edit mode.
 * It listens to the slider only while enabled and refreshes the label once on each enable.
 */
using UnityEngine;
using UnityEngine.UI;


namespace  GalraLio.MyGym.View.UI
{
 	[ExecuteInEditMode]
	public class SliderWithValue : MonoBehaviour 
	{
		public Slider slider;
		public Text text;
		public byte decimals = 2;
		public string unit;

		void OnEnable()
		{
			if (this.slider != null)
			{
				this.slider.onValueChanged.AddListener(ChangeValue);
				this.ChangeValue(this.slider.value);
			}
		}

		void OnDisable()
		{
			if (this.slider != null)
			{
				this.slider.onValueChanged.RemoveListener(ChangeValue);
			}
		}

		void ChangeValue(float value)
		{
			if (text != null)
			{
				if (this.slider.wholeNumbers)
				{
					// Whole-number sliders print the truncated integer, e.g. 3 with unit "kg"
					// gives "3 kg".
					text.text = ((int)value).ToString("d") + " " + this.unit;
				}
				else
				{
					// Uses the "n" format with the decimals count, e.g. 1234.5 with 2 decimals
					// gives "1,234.50" plus the unit in a culture that groups with commas.
					text.text = value.ToString("n" + this.decimals) + " " + this.unit;
				}
			}
		}
	}
}
