/*
 * Shows a skill description popup that plays a frame-by-frame animation. Start builds numbered jpg
 * paths under streaming assets for the skill and loads them one at a time with WWW into textures.
 * Once the popup has appeared, AnimationFrame cycles them on rendererAnimated at 10 frames per
 * second. OnDestroy stops both coroutines and destroys the textures and the material instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KGui;

namespace PopUpMessage
{
	public class SkillDescPopMessageManager : PopupMessageManager
	{
		public MeshRenderer rendererAnimated;
		/// <summary>
		/// Gives the frame count for each skill type. A type with no entry here makes the lookup in
		/// Start throw KeyNotFoundException.
		/// </summary>
		private readonly Dictionary<SkillGroup.Skill.Type, uint> IMAGE_NUM = new Dictionary<SkillGroup.Skill.Type, uint>
		{
			{ SkillGroup.Skill.Type.MachineGun, 40 },
			{ SkillGroup.Skill.Type.Sticker, 30 },
			{ SkillGroup.Skill.Type.FlashLight, 30 },
		};
		private SkillGroup.Skill.Type skillType;
		private Texture[] textures;
		
		protected override void Start()
		{
			base.Start();

			string[] files = new string[IMAGE_NUM[skillType]];
			for(int i = 1; i <= files.Length; ++i)
			{
				// File numbers start at 1 and are stored at index i - 1. For example, a skill type
				// whose value is 2 yields ".../SkillDesc/skill2/image_1.jpg" first.
				string file = string.Format("{0}/SkillDesc/skill{1}/image_{2}.jpg", Application.streamingAssetsPath, (int)skillType, i);
				// WWW loads only URLs: a plain path, as the streaming assets path is on most
				// platforms other than Android, takes the file scheme.
				if(!file.Contains("://"))
				{
					file = "file://" + file;
				}
				files[i - 1] = file;
			}
			// The array is sized up front so that AnimationFrame can cycle through every slot
			// while loading continues; slots not yet loaded are null.
			textures = new Texture[files.Length];
			// Starting the coroutine by name lets OnDestroy stop it by the same name.
			StartCoroutine("LoadImages", files);
		}

		IEnumerator LoadImages(string[] files)
		{
			for (int i = 0; i < files.Length; ++i)
			{
				WWW www = new WWW(files[i]);
				yield return www;
				// This 32x32 texture is only a placeholder: LoadImageIntoTexture resizes it to the
				// size of the loaded image.
				Texture2D texture = new Texture2D(32, 32, TextureFormat.RGB24, false);
				www.LoadImageIntoTexture(texture);
				www.Dispose();
				textures[i] = texture;
			}
		}

		/// <summary>
		/// Textures and the material instance made in code are not freed with the object, so each
		/// one is destroyed here.
		/// </summary>
		void OnDestroy()
		{
			StopCoroutine("LoadImages");
			StopCoroutine("AnimationFrame");
			Destroy(rendererAnimated.material);
			if(textures == null)
			{
				return;
			}
			foreach(Texture texture in textures)
			{
				if(texture == null)
				{
					continue;
				}
				Destroy(texture);
			}
		}
		
		protected override void WindowsDidAppear()
		{
			base.WindowsDidAppear();
			// Escape closing and the animation start only once the window is full size.
			animating = false;
			StartCoroutine("AnimationFrame");
		}
		
		protected override void ButtonHandle(KUIButton sender, KUIButton.Event eventReceive)
		{
			if(sender == btnClose && eventReceive == KUIButton.Event.Released) 
			{
				AudioPlayer.PlaySFX(AudioPlayer.Clip.Button);

				KUIButtonManager.DisableAllButton();
				
				StartCoroutine(ScaleAndMove(tran,
				      tran.localScale, tran.localPosition, 
                      Vector3.zero, tran.localPosition,
					  WindowsDidDisappear
				));
			}
		}
		
		private IEnumerator AnimationFrame()
		{
			while(true)
			{
				// Each frame stays for 0.1 s, so 40 images make a 4-second loop.
				for(int i = 0; i < textures.Length; ++i)
				{
					rendererAnimated.material.mainTexture = textures[i];
					yield return new WaitForSeconds(1 / 10.0f);
				}
			}
		}
		
		public static SkillDescPopMessageManager Create(Camera camMain, SkillGroup.Skill.Type skillType, OnWindowClose onWindowClose)
		{
			Transform prefab = ResourcesManager.Load<Transform>("Prefabs/PopupMessage/SkillDescPopupMessage");
			Transform transform = GameObject.Instantiate(prefab) as Transform; 
			SkillDescPopMessageManager script = transform.GetComponent<SkillDescPopMessageManager>();
			script.skillType = skillType;
			script.onWindowClose = onWindowClose;
			KGuiBase.InitUnder(camMain, transform);
			return script;
		}
	}
}
