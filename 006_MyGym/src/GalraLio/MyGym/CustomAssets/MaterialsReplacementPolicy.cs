/*
 * A data asset, made from the editor's Create menu, that holds policies found by name; each policy
 * lists substitutions of a shader or a material, together with the properties and the render queue
 * to take from the substitute. It has no logic of its own.
 */
using System;
using UnityEngine;

namespace GalraLio.MyGym.CustomAssets
{
    /// <summary>
    /// Named sets of material substitutions that MaterialsReplacement applies to renderers.
    /// </summary>
    [CreateAssetMenu(menuName = "Kingdom/Materials Replacement Policy", fileName = "MaterialsReplacementPolicy")]
    public class MaterialsReplacementPolicy : ScriptableObject
    {
        [Serializable]
        public struct PolicyData
        {
            [Serializable]
            public struct Substitution
            {
                [Serializable]
                public struct PropertyMode
                {
                    public enum Type
                    {
                        Color, ColorArray, Float, FloatArray, Int, Matrix, MatrixArray,
                        Texture, TextureOffset, TextureScale, Vector, VectorArray
                    }

                    /// <summary>
                    /// The property is named here, and its kind of value is given by type.
                    /// </summary>
                    public string name;
                    public Type type;
                }

                public Shader originalShader;
                public Shader substituteShader;
                public Material original;
                public Material substitute;
                public PropertyMode[] propertiesFromSubstitute;
                /// <summary>
                /// When false, the render queue is not taken from the substitute.
                /// </summary>
                public bool useRenderQueueFromSubstitute;
            }

            public string name;
            public Substitution[] substitutions;
        }

        public PolicyData[] array;
    }
}
