/*
 * Draws a flat grid of lines on the XZ plane through the LineSetRenderer on the same object, and
 * tints it through that renderer's material property block. Awake caches the renderer, and Start
 * builds the lines and pushes the color. SetSize rebuilds both when the dimensions change. Animate
 * and SetColor both activate the game object, then set the component's enabled flag from the
 * color's alpha. OnEnable and OnDisable pass that flag on to the renderer. Color tweens run on
 * LeanTween, keyed by this game object.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.RenderHelpers
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(LineSetRenderer))]
    [AddComponentMenu("Kingdom/View/Render Helpers/Draw Grid")]
    public class DrawGrid : MonoBehaviour
    {
        public int sizeX;
        public int sizeY;
        public float cellSize = 1.0f;
        public Color color;

        private LineSetRenderer lineSetRenderer;

        void Awake()
        {
            lineSetRenderer = GetComponent<LineSetRenderer>();
        }

        void Start()
        {
            UpdateLines();
            UpdateColor();
        }

        void OnEnable()
        {
            // The field stays null until Awake has cached the renderer, so the toggle is skipped
            // until then.
            if (lineSetRenderer != null)
            {
                lineSetRenderer.enabled = true;
            }
        }

        void OnDisable()
        {
            if (lineSetRenderer != null)
            {
                lineSetRenderer.enabled = false;
            }
        }

        #region API

        public void SetSize(int sizeX, int sizeY)
        {
            // Rebuilds only when a dimension actually changes; equal sizes leave the lines and
            // color untouched.
            if (this.sizeX != sizeX || this.sizeY != sizeY)
            {
                this.sizeX = sizeX;
                this.sizeY = sizeY;
                
                UpdateLines();
                UpdateColor();
            }
        }

        public void SetSize(int sizeX, int sizeY, float cellSize)
        {
            // Works like the two-argument overload, but a change in cell size alone also triggers
            // a rebuild.
            if (this.sizeX != sizeX || this.sizeY != sizeY || cellSize != this.cellSize)
            {
                this.cellSize = cellSize;
                this.sizeX = sizeX;
                this.sizeY = sizeY;

                UpdateLines();
                UpdateColor();
            }
        }
        
        public void Animate(Color fromColor, Color toColor, float time)
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            if (time > 0.0f)
            {
                enabled = true;
                color = fromColor;
                
                // Cancels every LeanTween tween on this game object, so an earlier color animation
                // cannot keep overwriting the new one.
                LeanTween.cancel(gameObject);
                LeanTween.value(gameObject, fromColor, toColor, time)
                         .setOnUpdate(OnTweenUpdate)
                         .setOnComplete(OnTweenComplete);
            }
            else
            {
                color = toColor;
                // With no time the target color is applied at once. A transparent color (alpha at
                // or below Epsilon) disables the component and, through OnDisable, its renderer.
                enabled = color.a > Mathf.Epsilon;
            }
            
            // Pushes the starting color, or the final color when time is zero, before the first
            // tween update arrives.
            UpdateColor();
        }

        public void SetColor(Color color)
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            
            LeanTween.cancel(gameObject);
            
            this.color = color;
            this.enabled = color.a > Mathf.Epsilon;

            UpdateColor();
        }

        #endregion

        private void OnTweenUpdate(Color color)
        {
            this.color = color;
            UpdateColor();
        }

        private void OnTweenComplete()
        {
            // When the tween ends, a transparent end color turns the component and renderer off;
            // otherwise they stay on.
            enabled = color.a > Mathf.Epsilon;
        }

        private void UpdateColor()
        {
            if (lineSetRenderer != null)
            {
                // Writes the current color into the renderer's property block under the "_Color"
                // shader property.
                lineSetRenderer.materialPropertyBlock.SetColor("_Color", color);
            }
        }
        
        private void UpdateLines()
        {
            if (lineSetRenderer != null)
            {
                if (sizeX > 0 && sizeY > 0 
                              && cellSize > Mathf.Epsilon)
                {
                    // One line per grid boundary: sizeX + 1 lines along Z and sizeY + 1 lines
                    // along X. For sizeX 3 and sizeY 2 that is 4 + 3 = 7, which equals 3 + 2 + 2.
                    var count = sizeX + sizeY + 2;
                    lineSetRenderer.Reset(count);
                    
                    for (var xIndex = 0; xIndex <= sizeX; xIndex++)
                    {
                        lineSetRenderer.AddLine(new Vector3(xIndex * cellSize, 0, 0),
                                                new Vector3(xIndex * cellSize, 0, sizeY * cellSize)
                        );
                    }
                
                    for (var zIndex = 0; zIndex <= sizeY; zIndex++)
                    {
                        lineSetRenderer.AddLine(new Vector3(0, 0,  zIndex * cellSize),
                                                new Vector3(sizeX * cellSize, 0, zIndex * cellSize)
                        );
                    }
                    
                    lineSetRenderer.Finish();
                }
                else
                {
                    // A zero or negative size, or a cell size not above Epsilon, resets the
                    // renderer to zero lines.
                    lineSetRenderer.Reset(0);
                }
            }
        }
    }
}
