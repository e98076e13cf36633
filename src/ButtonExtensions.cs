/*
 * Extension methods that switch a UI Button between an enabled and a disabled look. Each of the
 * three follows the same steps. It sets the Button component's enabled flag to the given value and
 * swaps the Image sprite for a named icon from SpritesCollection. It then recolours the first
 * Outline found on the button or its children, using a CommonConfig colour; every disabled state
 * uses the grey outline.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace IdleDefense
{
	public static class ButtonExtensions
	{
		public static void SwitchGreenButtonColor_B(this Button pButton,bool pValue)
		{
			Image image = pButton.GetComponent<Image>();
			Image.Type newType = image.type;
			if(pValue)
			{
				// Disabling the Button component, not its GameObject, keeps the button drawn while
				// it stops reacting to clicks.
				pButton.enabled = pValue;
				image.sprite = SpritesCollection.instance.GetOtherIcon("btnGreenBig");
				// GetComponentInChildren also searches the button's own GameObject; a button
				// without an Outline gets only the sprite change.
				Outline outline = pButton.GetComponentInChildren<Outline>();
				if(outline != null)
				{
					outline.effectColor = ralderix.Utils.hexToColor(CommonConfig.COLOR_OUT_LINE_GREEN);
				}
			}
			else
			{
				pButton.enabled = pValue;
				image.sprite = SpritesCollection.instance.GetOtherIcon("btnGreenBigDisable");
				Outline outline = pButton.GetComponentInChildren<Outline>();
				if(outline != null)
				{
					outline.effectColor = ralderix.Utils.hexToColor(CommonConfig.COLOR_OUT_LINE_GREY);
				}
			}
			image.type = image.type;
		}

		/// <summary>
		/// Same steps as the big variant, but with the medium green sprite when enabled.
		/// </summary>
		public static void SwitchGreenButtonColor_M(this Button pButton,bool pValue)
		{
			Image image = pButton.GetComponent<Image>();
			Image.Type newType = image.type;

			if(pValue)
			{
				pButton.enabled = pValue;
				image.sprite = SpritesCollection.instance.GetOtherIcon("btnGreenMedium2");
				Outline outline = pButton.GetComponentInChildren<Outline>();
				if(outline != null)
				{
					outline.effectColor = ralderix.Utils.hexToColor(CommonConfig.COLOR_OUT_LINE_GREEN);
				}
			}
			else
			{
				pButton.enabled = pValue;
				image.sprite = SpritesCollection.instance.GetOtherIcon("btnPurpleMedium2Disable");
				Outline outline = pButton.GetComponentInChildren<Outline>();
				if(outline != null)
				{
					outline.effectColor = ralderix.Utils.hexToColor(CommonConfig.COLOR_OUT_LINE_GREY);
				}
			}
			image.type = image.type;
		}

		/// <summary>
		/// Purple medium variant; enabled buttons get the purple outline constant.
		/// </summary>
		public static void SwitchPurpleButtonColor_M(this Button pButton,bool pValue)
		{
			Image image = pButton.GetComponent<Image>();
			Image.Type newType = image.type;
			if(pValue)
			{
				pButton.enabled = pValue;
				image.sprite = SpritesCollection.instance.GetOtherIcon("btnPurpleMedium2");
				Outline outline = pButton.GetComponentInChildren<Outline>();
				if(outline != null)
				{
					outline.effectColor = ralderix.Utils.hexToColor(CommonConfig.COLOR_OUT_LINE_PURPLE);
				}
			}
			else
			{
				pButton.enabled = pValue;
				image.sprite = SpritesCollection.instance.GetOtherIcon("btnPurpleMedium2Disable");
				Outline outline = pButton.GetComponentInChildren<Outline>();
				if(outline != null)
				{
					outline.effectColor = ralderix.Utils.hexToColor(CommonConfig.COLOR_OUT_LINE_GREY);
				}
			}
			image.type = image.type;
		}
	}
}
