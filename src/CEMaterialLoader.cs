/*
 * Loads a material from Resources and puts it on a set of renderers, either on request or at
 * initialization from a path that depends on quality. When m_renderers is empty, the single-path
 * version falls back to this object's own renderer, but the range version does nothing. A nonzero
 * m_materialIdxToReplace replaces only that slot of each renderer's material array.
 */
using UnityEngine;
using System;


public class CEMaterialLoader : FlashReadyMonoBehaviour
{
    public Renderer[]		m_renderers;
    public int				m_materialIdxToReplace;	
    public bool				m_useQualityManager;
    public int				m_qualityManagerShaderToLoad;

	/// <summary>
	/// The path is chosen by the shader entry m_qualityManagerShaderToLoad and the current quality
	/// settings index.
	/// </summary>
	public override void InitializeComponent()
	{
		if(m_useQualityManager)
		{
			ApplyMaterialFromResources(CEQualityManager.Instance.m_shadersPerQuality[m_qualityManagerShaderToLoad].shaderNamePerQuality[CEQualityManager.GetQualitySettings()]);
		}
	}

    private void OnDestroy()
    {
        if (m_renderers != null)
        {
            Array.Clear(m_renderers, 0, m_renderers.Length);
            m_renderers = null;
        }
        
    }

    public void ApplyMaterialFromResources(string path)
    {
        if (m_renderers != null && m_renderers.Length > 0)
        {
            Material mat = Resources.Load<Material>(path);
            for (int ii = 0; ii < m_renderers.Length; ++ii)
            {
                if (m_materialIdxToReplace != 0)
                {
                    // sharedMaterials returns a copy, so the edited array must be assigned back
                    // before the renderer changes.
                    Material[] materials = m_renderers[ii].sharedMaterials;
                    materials[m_materialIdxToReplace] = mat;
                    m_renderers[ii].sharedMaterials = materials;
                }
                else
                {
                    // Index 0 is set through sharedMaterial instead of the array.
                    m_renderers[ii].sharedMaterial = mat;
                }
            }
        }
        else
        {
            Material mat = Resources.Load<Material>(path);
            // renderer is the Renderer on this GameObject; if there is none, nothing changes.
            var rendererComponent = renderer;
            if (rendererComponent != null)
            {
                if (m_materialIdxToReplace != 0)
                {
                    Material[] materials = rendererComponent.sharedMaterials;
                    materials[m_materialIdxToReplace] = mat;
                    rendererComponent.sharedMaterials = materials;
                }
                else
                {
                    rendererComponent.sharedMaterial = mat;
                }
            }
        }
    }


    public void ApplyMaterialFromResources(string path, int firstRender, int lastRenderer)
    {
        if (m_renderers != null && m_renderers.Length > 0)
        {
            Material mat = Resources.Load<Material>(path);
            // firstRender is inclusive and lastRenderer is exclusive: passing 1 and 3 updates
            // renderers 1 and 2.
            for (int ii = firstRender; ii < lastRenderer; ++ii)
            {
                if (m_materialIdxToReplace != 0)
                {
                    Material[] materials = m_renderers[ii].sharedMaterials;
                    materials[m_materialIdxToReplace] = mat;
                    m_renderers[ii].sharedMaterials = materials;
                }
                else
                {
                    m_renderers[ii].sharedMaterial = mat;
                }
            }
        }
    }
}
