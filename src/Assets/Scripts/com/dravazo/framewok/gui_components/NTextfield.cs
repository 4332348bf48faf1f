/*
 * Wraps a TextMesh GameObject so callers can position it, set its text and color, and resize its
 * characters through one object. Position is kept in a cached vector, and each position setter
 * copies that vector to the transform's local position. Setting Text stores the raw string, may
 * word-wrap it, shows the result and keeps a copy without tags from the shared command reader.
 * Changing CharacterSize re-applies the stored raw text so the wrapping follows the new size.
 */
using UnityEngine;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.dravazo.framewok.gui_components.commands;

namespace Assets.Scripts.com.dravazo.framewok.gui_components {
	public class NTextfield {
		private TextMesh mTextMesh;
		private MeshRenderer mMeshRenderer;
		private Transform mTransform;
		private GameObject mGO_Container;

		private Color mTextColor;

		private string mRawText;
		private string mProcessedText;
		private float mBaseSize;
		private float mWrapTextOffset;
		
		private Vector3 mPosition;

		private NTextCommandReader mCommandReader;
		
		/// <summary>
		/// Builds a new TextMesh object through NUnityUtils and turns wrapping off, because Text
		/// skips wrapping when WrapTextOffset is zero.
		/// </summary>
		public NTextfield (
			string go_name, string text,
			string fontName, int fontSize, float characterSize) {

			mGO_Container = NUnityUtils.CreateTextMesh (go_name, text, fontName, fontSize, characterSize);
			mTextMesh = mGO_Container.GetComponent<TextMesh>();
			mMeshRenderer = mGO_Container.GetComponent<MeshRenderer>();
			mTransform = mGO_Container.transform;
			mCommandReader = NTextCommandReader.Instance;
			
			mRawText = string.Empty;
			mProcessedText = string.Empty;
			
			mPosition = Vector3.zero;
			WrapTextOffset = 0f;
		}

		/// <summary>
		/// Adopts an existing object, which must already carry TextMesh and MeshRenderer
		/// components, and switches off shadows, light probes and reflection probes on its
		/// renderer. WrapTextOffset keeps the float default of zero, so text set on this field is
		/// not wrapped.
		/// </summary>
		public NTextfield (GameObject container) {
			mGO_Container = container;
			MeshRenderer mr = mGO_Container.GetComponent<MeshRenderer> ();
			mr.receiveShadows = false;
			mr.useLightProbes = false;
			mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			mr.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
			
			mTextMesh = mGO_Container.GetComponent<TextMesh>();
			mMeshRenderer = mGO_Container.GetComponent<MeshRenderer>();
			mTransform = mGO_Container.transform;
			mCommandReader = NTextCommandReader.Instance;
			
			mRawText = string.Empty;
			mProcessedText = string.Empty;
			
			mPosition = Vector3.zero;
		}

		/// <summary>
		/// Writing X, Y or Z sends the whole cached vector to the transform, so these cached values
		/// replace a local position that other code set on the transform.
		/// </summary>
		public float X {
			get { return mPosition.x; }
			set {
				mPosition.x = value;
				mTransform.localPosition = mPosition;
			}
		}

		public float Y {
			get { return mPosition.y; }
			set {
				mPosition.y = value;
				mTransform.localPosition = mPosition;
			}
		}

		public float Z {
			get { return mPosition.z; }
			set {
				mPosition.z = value;
				mTransform.localPosition = mPosition;
			}
		}

		public Vector3 Position {
			get { return mPosition; }
			set {
				mPosition = value;
				Vector3 p = mTransform.localPosition;
				p.x = mPosition.x;
				p.y = mPosition.y;
				p.z = mPosition.z;
				mTransform.localPosition = p;
			}
		}
		
		public string Text {
			set {
				mRawText = value;
				string t = mRawText;
				
				// Any nonzero offset, including a negative one, turns wrapping on. The wrapped
				// string, not the raw one, then goes to both the mesh and the command reader.
				if (WrapTextOffset != 0f) {
					t = NUnityUtils.WrapTextfield (this, mRawText, mWrapTextOffset);
				}
				
				mTextMesh.text = t;
				// The text without its tags is what GetTextSize measures.
				mCommandReader.ProcessText(t, out mProcessedText);
			}
			// Returns the displayed text, which may be wrapped and still has its tags; RawText
			// gives the string exactly as it was set.
			get { return mTextMesh.text; }
		}

		public Color TextColor {
			set {
				mTextColor = value;
				mTextMesh.color = mTextColor;
			}
			get { return mTextColor; }
		}

		public float WrapTextOffset {
			set { mWrapTextOffset = value; }
			get { return mWrapTextOffset; }
		}
		
		public float CharacterSize {
			set {
				mTextMesh.characterSize = value;
				// Setting the raw text again runs the wrapping once more with the new character
				// size.
				Text = mRawText;
			}
			get { return mTextMesh.characterSize; }
		}
		
		public string RawText { get { return mRawText; } }
		public string ProcessedText { get { return mProcessedText; } }
		
		public TextMesh TextMesh { get { return mTextMesh; } }
		public MeshRenderer MeshRenderer { get { return mMeshRenderer; } }
		public GameObject GameObject { get { return mGO_Container; } }

		public void SetActive (bool value) {
			mGO_Container.SetActive (value);
		}

		public void Update (float dt) {}

		/// <summary>
		/// Clears the references but does not destroy the GameObject. Any later setter that touches
		/// the transform or the mesh dereferences null.
		/// </summary>
		public void Free () {
			mRawText = string.Empty;
			mProcessedText = string.Empty;
			mCommandReader = null;
			mTextMesh = null;
			mMeshRenderer = null;
			mTransform = null;
			mGO_Container = null;
		}
	}
}
