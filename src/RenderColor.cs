/*
 * Gets or sets the color of the attached Renderer's material; useSharedMaterial chooses between
 * the shared material and a per-renderer instance.
 */
using UnityEngine;


	public class RenderColor : MonoBehaviour
	{
		public Color color
		{
			get
			{
				if (useSharedMaterial == true)
				{
					return _renderer.sharedMaterial.color;
				}
				else
				{
					return _renderer.material.color;
				}
			}

			set
			{
				if (_renderer == null)
				{
					return;
				}

				// Changing the shared material affects every renderer that uses it; otherwise, or
				// when no shared material is set, material gives a per-renderer copy.
				if (useSharedMaterial == true && _renderer.sharedMaterial != null)
				{
					_renderer.sharedMaterial.color = value;
				}
				else
				{
					_renderer.material.color = value;
				}
			}
		}

		private Renderer _renderer;

		public bool useSharedMaterial = true;

		void Awake()
		{
			_renderer = GetComponent<Renderer>();
		}
	}
