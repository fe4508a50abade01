/*
 * Lays out the string of a Text component as a row of separately created Text and Image children,
 * so that icons can sit inline between words. Awake hides the template Text and creates a
 * container; Start fetches the icon library and calls FillText. FillText clears earlier children
 * and scans the string for '@'. An "@iconSize…@" marker sets the scale of the next image, a marker
 * the library recognizes is replaced by an image, and any other '@' stays in the text. Text runs
 * are split on newlines by PrintText. Every piece advances a shared cursor (curPositionX,
 * curPositionY) and extent (curWidth, curHeight), and AlignTextContainer then places the finished
 * block according to the template's alignment.
 */
using UnityEngine;
using UnityEngine.UI;
using GalraLio.MyGym.CustomAssets.Lists;
using GalraLio.MyGym.Core.Assets;
using System;
using System.Text.RegularExpressions;

namespace GalraLio.MyGym.View.UI {
	[AddComponentMenu("Kingdom/View/UI/Text with Image")]
	public class TextWithImage : MonoBehaviour {
        public float lineSpacing = 1f;

		/// <summary>
		/// Cursor and extent shared by all print methods; Reset sets them to zero before each
		/// layout.
		/// </summary>
		private float curPositionX;
		private float curPositionY;
		private float curWidth;
		private float curHeight;
        /// <summary>
        /// Scale for the next image only; PrintImage sets it back to 1 after use.
        /// </summary>
        private float imageSize = 1f;
        private Text txtTemplate;

		/// <summary>
		/// Row height factor: with fontSize 20, a text piece and an unscaled image are both 25
		/// units high.
		/// </summary>
		private const float cTextHeightCoef = 1.25f;
		private const float cImageHeightCoef = 0.25f;

		private TextIconsLibrary textIconsLibrary;

		private RectTransform rectBase;
		private RectTransform containerRect;

		private void Awake() {
			txtTemplate = gameObject.GetComponent<Text> ();
			txtTemplate.enabled = false;
			rectBase = gameObject.GetComponent<RectTransform> ();

			// Created once per component; it remains a root object until FillText parents it under
			// this RectTransform.
			GameObject newContainer = new GameObject ("Text_Container");
			containerRect = newContainer.AddComponent<RectTransform> ();
		}

		private void Start() {
			textIconsLibrary = SingletonResource<GUICollections>.instance.textIconsLibrary;
			if (textIconsLibrary == null) {
				Debug.Log ("TextIconsLibrary not found");
			}
            FillText();
		}

		private void Reset() {
			// Destroy is deferred to the end of the frame, so old pieces can still exist briefly
			// next to the new ones.
			foreach (Transform t in containerRect) {
				Destroy (t.gameObject);
			}

			curPositionX = 0;
			curPositionY = 0;
			curWidth = 0;
			// The first line already counts one font size in height; SetNewLine adds one line step
			// per further line.
			curHeight = txtTemplate.fontSize;
            imageSize = 1f;
		}

		public void FillText() {
            // The library is assigned in Start, so a call before Start, or without a library, lays
            // out nothing and leaves earlier children in place.
            if (textIconsLibrary == null) {
                return;
            }

			Reset ();

			// Parented without keeping world position, then given the base rect's position and
			// size.
			containerRect.SetParent (rectBase, false);
			containerRect.transform.position = new Vector3 (0, 0, 0);
			containerRect.position = rectBase.position;
			containerRect.sizeDelta = rectBase.sizeDelta;

			// startPos marks the first character not yet printed, and iconPos marks where the next
			// '@' search begins. They differ after an unknown '@', which iconPos skips while
			// startPos stays behind it, so that '@' is printed as text.
			int startPos = 0;
			int iconPos = 0;

			while (startPos < txtTemplate.text.Length) {
				int foundIconTarget = txtTemplate.text.IndexOf ('@', iconPos);

				if (foundIconTarget < 0) {
					break;
				}

				iconPos = foundIconTarget;

				string subString = txtTemplate.text.Substring (foundIconTarget);
				// A non-zero return is the full length of an iconSize marker. For example, in
				// "A@iconSize150@B" the '@' at index 1 gives 13: "A" is printed, startPos becomes
				// 14, no further '@' is found, and "B" is printed by the tail step with imageSize
				// left at 1.5.
				int iconSizeEndPos = DefineIconSize (subString);

				// A size marker prints nothing itself; only the text before it is flushed and the
				// marker is skipped.
				if (iconSizeEndPos > 0) {
					if (foundIconTarget > startPos) {
						PrintText (txtTemplate.text.Substring (startPos, foundIconTarget - startPos), containerRect);
					}
                    startPos = foundIconTarget + iconSizeEndPos;
					iconPos = startPos;
				} else {
					// The whole rest of the string from this '@' is passed; a negative index means
					// no library icon matches here.
					int iconInd = textIconsLibrary.GetIconIndex(subString);

					if (iconInd >= 0) {
						if (foundIconTarget > startPos) {
							PrintText (txtTemplate.text.Substring (startPos, foundIconTarget - startPos), containerRect);
						}

						PrintImage (curPositionX, textIconsLibrary.GetIcon(iconInd), containerRect);

                        // How far to skip is given by the library for that icon, not by the
                        // search.
                        startPos = foundIconTarget + textIconsLibrary.GetIconTextLength(iconInd);
                        iconPos = startPos;
                    } else {
						// An unmatched '@' moves the search one character on and stays part of the
						// pending text.
						iconPos++;
					}
				}
			}

			// Prints whatever follows the last marker, and the whole string when it contains no
			// marker.
			if (startPos < txtTemplate.text.Length) {
				PrintText(txtTemplate.text.Substring(startPos), containerRect);
			}

			AlignTextContainer ();
		}

		private void AlignTextContainer() {
            containerRect.position = new Vector3(0, 0, 0);
            containerRect.position = rectBase.position;
            containerRect.localPosition = new Vector3(0, 0, 0);

            // Offsets the block by half its width from the base rect's middle, e.g. xMin −100,
            // width 200, curWidth 80 gives −40.
            float centredX = rectBase.rect.xMin + rectBase.rect.width / 2 - curWidth / 2;
            float centredY = rectBase.rect.yMax - rectBase.rect.height / 2 + curHeight / 2 - txtTemplate.fontSize / 2f;

            float rightAlignedX = rectBase.rect.xMax - curWidth;
            // Despite its name, this is a vertical value: it places the top of the block curHeight
            // above the bottom edge, since pieces are laid out downward from the container origin.
            float lowAlignedX = rectBase.rect.yMin + curHeight;

            // Any alignment not listed keeps the local position of zero set above.
            switch (txtTemplate.alignment) {
                case TextAnchor.UpperLeft:
                    containerRect.localPosition = new Vector3(rectBase.rect.xMin, rectBase.rect.yMax, 0);
                    break;
                case TextAnchor.UpperCenter:
                    containerRect.localPosition = new Vector3(centredX, rectBase.rect.yMax, 0);
                    break;
                case TextAnchor.UpperRight:
                    containerRect.localPosition = new Vector3(rightAlignedX, rectBase.rect.yMax, 0);
                    break;
                case TextAnchor.MiddleLeft:
                    containerRect.localPosition = new Vector3(rectBase.rect.xMin, centredY, 0);
                    break;
                case TextAnchor.MiddleCenter:
                    containerRect.localPosition = new Vector3(centredX, centredY, 0);
                    break;
                case TextAnchor.MiddleRight:
                    containerRect.localPosition = new Vector3(rightAlignedX, centredY, 0);
                    break;
                case TextAnchor.LowerLeft:
                    containerRect.localPosition = new Vector3(rectBase.rect.xMin, lowAlignedX, 0);
                    break;
                case TextAnchor.LowerCenter:
                    containerRect.localPosition = new Vector3(centredX, lowAlignedX, 0);
                    break;
                case TextAnchor.LowerRight:
                    containerRect.localPosition = new Vector3(rightAlignedX, lowAlignedX, 0);
                    break;
                default:
                    break;
            }
        }

        private int DefineIconSize(string subString) {
            const string iconSizeTarget = "@iconSize";

            if (subString.IndexOf(iconSizeTarget) == 0) {
                // The closing '@' is searched from index 1 and is included, so the returned length
                // covers the whole marker.
                int foundEndIconSize = subString.IndexOf('@', 1);
                string substring = subString.Substring(0, foundEndIconSize + 1);
                Regex regex = new Regex(@"\d+");

                string sizeValue = regex.Match(substring).Value;
                // The first run of digits is read as a percentage, e.g. "@iconSize150@" gives 1.5.
                imageSize = (int.Parse(sizeValue)) / 100f;

                return substring.Length;
            } else {
                return 0;
            }
        }

		private void PrintText(string text_, RectTransform containerTransform) {
			int lastProcessed = 0;
			// Each '\n' ends the current line. Empty runs between consecutive newlines print
			// nothing but still advance a line, and the part after the last newline is always
			// printed.
			int newLine = text_.IndexOf ('\n');

			string newString = text_;

			while (newLine >= 0) {
				if (newLine > lastProcessed) {
					newString = text_.Substring (lastProcessed, newLine - lastProcessed);
					PrintTextPart (curPositionX, newString, containerTransform);
				}
				SetNewLine ();
				lastProcessed = newLine + 1;
				newLine = text_.IndexOf ('\n', lastProcessed);
			}
			newString = text_.Substring (lastProcessed, text_.Length - lastProcessed);
			PrintTextPart (curPositionX, newString, containerTransform);
		}

		private void SetNewLine() {
			curPositionX = 0;
			// Returns the cursor to the left edge and moves it down by one line step; curHeight
			// grows by the same amount.
			curPositionY += txtTemplate.fontSize * lineSpacing;
			curHeight += txtTemplate.fontSize * lineSpacing;
		}

		private void PrintTextPart(float posX, string text_, RectTransform containerTransform) {
			GameObject newTextElement = new GameObject ("Text");
			RectTransform rect = newTextElement.AddComponent<RectTransform> ();

			// A temporary object holding only a RectTransform is cloned at the origin and then
			// destroyed; the clone receives the Text.
			GameObject text = Instantiate (newTextElement, Vector3.zero, Quaternion.identity) as GameObject;
			Destroy(newTextElement);
			RectTransform rectTransform = text.GetComponent<RectTransform> ();
            rectTransform.SetParent(containerTransform, false);
            // Left-middle pivot makes posX the left edge of the piece.
            rectTransform.pivot = new Vector2(0f, 0.5f);

			Text newText = text.AddComponent<Text> ();
			newText.font = txtTemplate.font;
			newText.color = txtTemplate.color;
			newText.fontSize = txtTemplate.fontSize;
			newText.text = text_;
			// Width comes from the Text's preferred width for this string; height is fixed at
			// fontSize × 1.25.
			var sizeX = LayoutUtility.GetPreferredWidth(newText.rectTransform);
			var sizeY = txtTemplate.fontSize * cTextHeightCoef;
			rectTransform.sizeDelta = new Vector2(sizeX, sizeY);
			newText.rectTransform.position = Vector3.zero;
			// Vertical centre sits 0.75 × fontSize below the line top, e.g. −15 for fontSize 20 on
			// the first line.
			newText.transform.localPosition = new Vector3 (posX, -curPositionY - txtTemplate.fontSize / 2f * 1.5f, 0);
			newText.transform.localScale = Vector3.one;

			curPositionX += sizeX;

			// curWidth keeps the widest line reached so far, which AlignTextContainer uses for
			// centring and right alignment.
			if (curPositionX > curWidth)
			{
				curWidth = curPositionX;
			}

            Debug.Log(text_ + " : " + curPositionX + " / " + rectBase.rect.width);

            // Wrapping happens only after a piece is placed, once the cursor reaches half the base
            // width; a piece is never split, so a long one can run past that point.
            if (curPositionX >= rectBase.rect.width / 2) {
                SetNewLine();
            }
        }

		private void PrintImage(float posX, Sprite image_, RectTransform containerTransform) {
			// Image side is fontSize × 1.25 × imageSize, e.g. 20 × 1.25 × 1.5 = 37.5.
			float sizeImg = txtTemplate.fontSize * cTextHeightCoef * imageSize;

			GameObject newImgElement = new GameObject ("Image");
			RectTransform rect = newImgElement.AddComponent<RectTransform> ();
			GameObject text = Instantiate (newImgElement, new Vector3(posX, containerTransform.position.y, 0), Quaternion.identity) as GameObject;
			Destroy(newImgElement);
			RectTransform rectTransform = text.GetComponent<RectTransform> ();
            rectTransform.SetParent(containerTransform, false);
            rectTransform.pivot = new Vector2(0f, 0.5f);

            Image newImage = text.AddComponent<Image> ();
			newImage.sprite = image_;
			text.GetComponent<RectTransform> ().sizeDelta = new Vector2 (sizeImg, sizeImg);
			// An image is centred half a font size below the line top, higher than text pieces on
			// the same line.
			newImage.transform.localPosition = new Vector3 (posX, -curPositionY - txtTemplate.fontSize / 2f, 0);
            imageSize = 1f;

			// Here the image width is added straight to curWidth rather than compared with the
			// cursor as text pieces are.
			curWidth += sizeImg;
			curPositionX += sizeImg;

            Debug.Log("@@ : " + curPositionX + " / " + rectBase.rect.width);

            if (curPositionX >= rectBase.rect.width / 2) {
                SetNewLine();
            }
        }
	}
}
