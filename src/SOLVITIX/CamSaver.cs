/*
 * Renders mCam once into an offscreen texture and shows the capture as a sprite on a given
 * SpriteRenderer, scaled to fill a 720 by 1280 reference frame. The capture stays in SaveTexture
 * until the next InitSaveBuf, OnInit or OnFree destroys it. InitSaveBuf is a coroutine and must be
 * run through StartCoroutine.
 */
namespace SOLVITIX {
    using UnityEngine;
    using System.Collections;

    public class CamSaver : OBJ {
		[SerializeField]
		private Camera			mCam			= null;

		public Texture2D SaveTexture { get; private set; }

		protected override void OnInit() {
			base.OnInit();

			DestroySaveTexture();
		}
		protected override void OnFree() {
			base.OnFree();

			DestroySaveTexture();
		}
		public void DestroySaveTexture() {
			if( SaveTexture != null ) Destroy( SaveTexture );
			SaveTexture				= null;
		}
		public IEnumerator InitSaveBuf( SpriteRenderer _sr ) {
			DestroySaveTexture();
			// Waits until the frame has finished rendering before capturing.
			yield return EndOfFrame;

			float width				= Screen.width;
			float height			= Screen.height;

			RenderTexture rt		= new RenderTexture( Screen.width, Screen.height, 24 );
			RenderTexture.active	= rt;
			GL.Clear( true, true, Color.clear );
			mCam.targetTexture		= rt;
			mCam.Render();
			RenderTexture.active	= rt;
			SaveTexture				= new Texture2D( Screen.width, Screen.height, TextureFormat.RGBA32, false );
			SaveTexture.ReadPixels( new Rect( 0, 0, Screen.width, Screen.height ), 0, 0 );
			SaveTexture.Apply();
			_sr.sprite				= Util.LoadSprite( SaveTexture.EncodeToPNG() );

			float nativeAspect		= 9.0f / 16.0f;
			float currentAspect		= width / height; 

			// Screens narrower than 9:16 scale by width, others by height; for example, 1080 by
			// 2400 gives 0.45, so the scale is 720/1080.
			if( currentAspect < nativeAspect )
				_sr.transform.localScale	= new Vector3( 720f / width, 720f / width, 1.0f );
			else
				_sr.transform.localScale	= new Vector3( 1280f / height, 1280f / height, 1.0f );

			// Points the camera back at the screen, then releases and destroys the temporary
			// render texture.
			mCam.targetTexture		= null;
			RenderTexture.active	= null;
			rt.Release();
			Destroy( rt );
			rt						= null;

			yield return EndOfFrame;
		}
	}
}
