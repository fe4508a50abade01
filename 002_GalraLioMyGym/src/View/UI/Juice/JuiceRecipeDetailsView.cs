/*
 * Shows a juice recipe's ingredients, up to four, each as an icon with a have/need counter, plus
 * name, time and stock texts. Awake builds the four slots from one template, so it must run before
 * a recipe is assigned. ResourceCount must also be set before a recipe is assigned, or the slots
 * cannot be filled.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Juice
{
    public class JuiceRecipeDetailsView :
    UIGenericMonoBehaviour
    {
        private Image[] ingredients = new Image[4];
        private Text[] counters = new Text[4];

        public Func<StorableType, int> ResourceCount;

        public JuiceRecipesTableData recipe
        {
            set {
                SetRecipe(value);
            }
        }

        public bool turnOn
        {
            set {
                gameObject.SetActive(value);
            }
        }

        public int inStorage
        {
            set {
                genericView.SetText("txtInStorage", value.ToString());
            }
        }

        public string juiceName
        {
            set {
                genericView.SetText("txtJuiceName", value);
            }
        }

        public string time
        {
            set {
                genericView.SetText("txtTime", value);
            }
        }

        [UsedImplicitly]
        void Awake()
        {
            // The template under bg/Ingredient becomes slot 0, and three clones in the same parent
            // become slots 1 to 3.
            var first = transform.Find("bg").Find("Ingredient").gameObject;
            ingredients[0] = first.transform.Find("Icon").GetComponent<Image>();
            counters[0] = first.GetComponentInChildren<Text>();

            for (int i = 1; i < 4; ++i) {
                var clone = Instantiate(first.gameObject, first.transform.parent);
                ingredients[i] = clone.transform.Find("Icon").GetComponent<Image>();
                counters[i] = clone.GetComponentInChildren<Text>();
            }
        }

        void SetRecipe(JuiceRecipesTableData data)
        {
            SetIngredient(0, data.ingredient_1, data.ingredient_1_count);
            SetIngredient(1, data.ingredient_2, data.ingredient_2_count);
            SetIngredient(2, data.ingredient_3, data.ingredient_3_count);
            SetIngredient(3, data.ingredient_4, data.ingredient_4_count);
        }

        void SetIngredient(int idx, StorableType res, int count)
        {
            // A slot is hidden when the ingredient type is unknown or its count is zero or less,
            // so a recipe with fewer ingredients shows fewer slots.
            bool isVisible = !res.IsUnknown && count > 0;
            ingredients[idx].transform.parent.gameObject.SetActive(isVisible);

            if(isVisible) {
                if (ResourceCount != null) {
                    ingredients[idx].sprite = Storable.GetIcon(res);
                    int resCount = ResourceCount(res);
                    // The counter colour shows whether stock covers the need: having 3 of a
                    // required 5 gives "3/5" in the shortfall colour, while having 5 or more gives
                    // the other colour.
                    string color = resCount >= count ? "<color=#A7E500FF>" : "<color=#FF8C8DFF>";
                    counters[idx].text = color + resCount.ToString() + "/" + count.ToString() + "</color>";
                }
                else {
                    // Without ResourceCount the slot stays visible but keeps its previous icon and
                    // text.
                    Debug.LogError("JuiceRecipeDetailsView ResourceCount == NULL");
                }
            }
        }
    }
}
