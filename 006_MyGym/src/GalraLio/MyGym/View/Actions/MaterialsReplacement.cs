/*
 * Swaps materials on every child renderer, inactive ones included, according to one named entry of
 * a MaterialsReplacementPolicy, and restores them later. ReplaceMaterials finds the entry and
 * reverts any replacement already applied. It then builds, for each renderer, a copy of its shared
 * materials with the matching slots replaced, and caches the original arrays by renderer instance
 * ID. Materials it instantiates are tracked and destroyed on revert, while pre-made substitute
 * assets are only assigned. One tag is applied at a time, and ResetBackMaterials undoes it only
 * when given that same tag; outside play mode neither replacing nor reverting does anything.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.CustomAssets;
using UnityEngine;

namespace GalraLio.MyGym.View.Actions
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Actions/Materials Replacement")]
    public class MaterialsReplacement : MonoBehaviour
    {
        /// <summary>
        /// Fallback used when ReplaceMaterials receives a null policy.
        /// </summary>
        [SerializeField]
        [Tooltip("Policy that will be used when no explicit policy passed from code.")]
        private MaterialsReplacementPolicy customPolicy;
        
        /// <summary>
        /// Tag of the applied entry; null or empty means nothing is applied.
        /// </summary>
        private string currentPolicyTagName;
        
        /// <summary>
        /// Not using static caches as if this replacer goes on an object pool it will work just fine
        /// </summary>
        private readonly Dictionary<int, Material[]> originalSharedMaterialsCache = new Dictionary<int, Material[]>(64);

        /// <summary>
        /// Materials this component instantiated, destroyed by RevertMaterials; shared substitute
        /// assets never go in here.
        /// </summary>
        private readonly List<Material> createdMaterials = new List<Material>();

        public void ReplaceMaterials(string policyTagName, MaterialsReplacementPolicy policy = null)
        {
            var targetPolicy = policy != null ? policy : customPolicy;
            
            // Asking again for the tag already applied does nothing, so repeated calls don't stack
            // replacements or recache originals.
            if (targetPolicy == null ||
                targetPolicy.array == null || targetPolicy.array.Length == 0 ||
                policyTagName == string.Empty ||
                policyTagName == currentPolicyTagName)
            {
                return;
            }

            // Entries are matched by name, and the first match wins.
            var policyIndex = Array.FindIndex(targetPolicy.array, pData => pData.name == policyTagName);

            if (policyIndex < 0)
            {
                // policy not found - ignore it
                return;
            }
            
            var substitutions = targetPolicy.array[policyIndex].substitutions;

            // have to revert materials at first before applying something new
            if (!string.IsNullOrEmpty(currentPolicyTagName))
            {
                // Without this, the previous substitutes would be cached as originals, and
                // Dictionary.Add would throw for renderer IDs that are still cached.
                RevertMaterials();
            }
            
            ReplaceMaterialsOnRenderers(gameObject.GetComponentsInChildren<Renderer>(true), substitutions);

            // Recorded even when no renderer had a matching slot, so the same tag is then ignored
            // until it is reset.
            currentPolicyTagName = policyTagName;
        }

        public void ResetBackMaterials(string policyTagName)
        {
            if (string.IsNullOrEmpty(currentPolicyTagName) || currentPolicyTagName != policyTagName)
            {
                return;
            }

            RevertMaterials();
            currentPolicyTagName = string.Empty;
        }

        private void ReplaceMaterialsOnRenderers(Renderer[] renderers, MaterialsReplacementPolicy.PolicyData.Substitution[] substitutions)
        {
            // Outside play mode nothing is replaced, and RevertMaterials also returns early, so
            // calls at edit time leave renderers and the cache untouched.
            if (!Application.isPlaying)
            {
                return;
            }

            if (renderers == null || renderers.Length == 0)
            {
                return;
            }

            foreach (var r in renderers)
            {
                Material[] overrideMaterials = null;
            
                for (int i = 0; i < r.sharedMaterials.Length; ++i)
                {
                    var originalMat = r.sharedMaterials[i];
                    
                    // Null slots are skipped and keep their null in the cloned array.
                    if (originalMat == null)
                    {
                        continue;
                    }
                    
                    // Because && binds tighter than ||, a substitution matches in two ways: both
                    // its shaders are set and its original shader is this slot's shader, or both
                    // its materials are set and its original material is this slot's material. The
                    // first matching entry in array order is used.
                    var substitutionIndex = Array.FindIndex(substitutions, subst =>
                        subst.originalShader != null &&
                        subst.substituteShader != null &&
                        subst.originalShader.GetInstanceID() == originalMat.shader.GetInstanceID() ||
                        
                        subst.original != null &&
                        subst.substitute != null &&
                        subst.original.GetInstanceID() == originalMat.GetInstanceID());
                    
                    if (substitutionIndex < 0)
                    {
                        // no substitution made for this material - leave it as is
                        continue;
                    }
                    
                    var subst = substitutions[substitutionIndex];

                    // Cloned lazily, so renderers without any matching slot are neither changed
                    // nor cached.
                    if (overrideMaterials == null)
                    {
                        overrideMaterials = (Material[])r.sharedMaterials.Clone();
                    }

                    
                    Material substitution;

                    // When both shaders are set, a new material is built, from the substitute
                    // material if one is given and from the original otherwise.
                    if (subst.originalShader != null && subst.substituteShader != null)
                    {
                        if (subst.substitute != null)
                        {
                            // substitution shader & material found
                            substitution = new Material(subst.substitute);
                            substitution.shader = subst.substituteShader;
                            
                            // copy against source material
                            substitution.CopyPropertiesFromMaterial(originalMat);

                            // copy against substitution material
                            if (subst.propertiesFromSubstitute != null && subst.propertiesFromSubstitute.Length > 0)
                            {
                                // Runs after CopyPropertiesFromMaterial, so the listed properties
                                // end up with the substitute's values while the rest keep the
                                // original's.
                                CopyProperties(subst.substitute, substitution, ref subst.propertiesFromSubstitute);
                            }

                            if (subst.useRenderQueueFromSubstitute)
                            {
                                substitution.renderQueue = subst.substitute.renderQueue;
                            }
                        }
                        else
                        {
                            // substitution shader found only - try to copy properties from source material and make new material
                            substitution = new Material(originalMat);
                            // Shader-only case: a clone of the original material with just the
                            // shader swapped.
                            substitution.shader = subst.substituteShader;
                        }

                        // Tracked so RevertMaterials can destroy it; both built variants reach
                        // this line.
                        createdMaterials.Add(substitution);
                    }
                    else
                    {
                        // no need to create new material - just apply pre-made material
                        substitution = subst.substitute;
                    }

                    // In the material-only case the slot gets the shared substitute asset itself,
                    // which is not tracked and so is never destroyed here.
                    overrideMaterials[i] = substitution;
                }

                if (overrideMaterials == null)
                {
                    continue;
                }
                
                // Stores the renderer's current shared array under its instance ID. A second Add
                // for the same renderer would throw, which the revert in ReplaceMaterials guards
                // against.
                originalSharedMaterialsCache.Add(r.GetInstanceID(), r.sharedMaterials);
                r.materials = overrideMaterials;
            }
        }

        private void RevertMaterials()
        {
            if (!Application.isPlaying)
            {
                return;
            }

            if (originalSharedMaterialsCache.Count <= 0)
            {
                return;
            }

            // Renderers are pointed back at their originals before the created materials are
            // destroyed, so no renderer is left referencing a destroyed material.
            RevertMaterialsOnRenderers(gameObject.GetComponentsInChildren<Renderer>(true));
            originalSharedMaterialsCache.Clear();

            foreach (var m in createdMaterials)
            {
                if (m != null)
                {
                    Destroy(m);
                }
            }

            createdMaterials.Clear();
        }

        private void RevertMaterialsOnRenderers(Renderer[] renderers)
        {
            if (renderers == null || renderers.Length == 0)
            {
                return;
            }

            foreach (var r in renderers)
            {
                // Renderers absent from the cache, such as ones with no matching slot or ones
                // added after the replacement, are left unchanged.
                if (originalSharedMaterialsCache.TryGetValue(r.GetInstanceID(), out var originalMats))
                {
                    r.sharedMaterials = originalMats;
                }
            }
        }

        /// <summary>
        /// Copies each listed property by its declared type when the source material has it. A
        /// missing property is logged and skipped, and the rest are still copied.
        /// </summary>
        private static void CopyProperties(Material from, Material to,
            ref MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode[] properties)
        {
            foreach (var p in properties)
            {
                var hasProperty = from.HasProperty(p.name);
                
                if (hasProperty)
                {
                    switch (p.type)
                    {
                        case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.Color:
                            to.SetColor(p.name, from.GetColor(p.name));
                            break;
                        case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.ColorArray:
                            to.SetColorArray(p.name, from.GetColorArray(p.name));
                            break;
                        case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.Float:
                            to.SetFloat(p.name, from.GetFloat(p.name));
                            break;
                        case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.FloatArray:
                            to.SetFloatArray(p.name, from.GetFloatArray(p.name));
                            break;
                        case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.Int:
                            to.SetInt(p.name, from.GetInt(p.name));
                            break;
                        case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.Matrix:
                            to.SetMatrix(p.name, from.GetMatrix(p.name));
                            break;
                        case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.MatrixArray:
                            to.SetMatrixArray(p.name, from.GetMatrixArray(p.name));
                            break;
                        case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.Texture:
                            to.SetTexture(p.name, from.GetTexture(p.name));
                            break;
                        case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.TextureOffset:
                            to.SetTextureOffset(p.name, from.GetTextureOffset(p.name));
                            break;
                        case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.TextureScale:
                            to.SetTextureScale(p.name, from.GetTextureScale(p.name));
                            break;
                        case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.Vector:
                            to.SetVector(p.name, from.GetVector(p.name));
                            break;
                        case MaterialsReplacementPolicy.PolicyData.Substitution.PropertyMode.Type.VectorArray:
                            to.SetVectorArray(p.name, from.GetVectorArray(p.name));
                            break;
                        default:
                            // An unlisted type throws, and the exception leaves ReplaceMaterials
                            // before the current renderer's materials or currentPolicyTagName are
                            // set.
                            throw new ArgumentOutOfRangeException();
                    }
                }
                else
                {
                    Debug.LogWarningFormat("Materials Replacement: Source material missing material property named '{0}', property is ignored.", p.name);
                }
            }
        }
    }
}
