using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using LitJson;
using System.Collections;
using System.Collections.Generic;

namespace ChildPaintGame
{
	public class HomeController : MonoBehaviour
	{
        public Button musicBtn;
        public Sprite musicOn, musicOff;
		public GameObject loading;
		public Animator anim;

		public static bool started = false;
        private bool isBtnsShow = false;

		private void Start()
		{
            Config.sharedConfig.isBackFromGamePlay = false;
            Config.sharedConfig.isSaveNewTexture = false;

            musicBtn.onClick.AddListener(UpdateMusic);
			loading.SetActive(false);
            if (SoundManager.isSoundOn)
            {
                musicBtn.image.sprite = musicOn;
            }
            else
            {
                musicBtn.image.sprite = musicOff;
            }

			if(!started)
            {
                if (Application.identifier.Contains("nearme.gamecenter"))
                {
                    ChannelString = "oppo";
                }
                else if (Application.identifier.Contains("mi"))
                {
                    ChannelString = "xiaomi";
                }
                else if (Application.identifier.Contains("vivo"))
                {
                    ChannelString = "vivo";
                }
                else if (Application.identifier.Contains("huawei"))
                {
                    ChannelString = "huawei";
                }
                else
                {
                    ChannelString = GetChannel();               
                }
                Debug.Log(ChannelString);
                Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", ChannelString);
                Umeng.Analytics.EnableActivityDurationTrack(false);
                started = true;
            }

            StartCoroutine(CheckUpdateLocalData());

            if (ChannelString == "oppo")
            {
                Config.sharedConfig.UnLockAll = true;
            }

            AdsManager.InitBanner();
		}

        IEnumerator CheckUpdateLocalData()
        {
            string url = "https://updates.example/CheckUpdateLocalData.json";
            using (WWW www = new WWW(url))
            {
                yield return www;

                if (www == null || !string.IsNullOrEmpty(www.error))
                {
                    Debug.Log("CheckUpdateLocalDataError" + www.error);  
                }
                else
                {
                    JsonData jsondata = JsonMapper.ToObject(www.text);
                    var DayAction = jsondata["DayAction"].ToString();

                    if (!PlayerPrefs.HasKey("DayAction"))
                    {
                        PlayerPrefs.SetString("DayAction", DayAction);
                    }

                    DateTime Last = Convert.ToDateTime(PlayerPrefs.GetString("DayAction"));
                    TimeSpan Interval = Convert.ToDateTime(DayAction) - Last;
                    Int32 days = Interval.Days;

                    if (days > 0)
                    {
                        Config.sharedConfig.DeleteLocalData();
                        PlayerPrefs.SetString("DayAction", DayAction);
                    }
                }
            }
        }

        public static string ChannelString = string.Empty;  //获取的渠道名
        //调用 Android层的 GetChannel
        private string GetChannel()      //调用Android 的写的插件获得渠道名
        {
            AndroidJavaClass _androidJava = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject _activity = _androidJava.GetStatic<AndroidJavaObject>("currentActivity");
            return _activity.Call<string>("GetChannel");
        }

        public void UpdateMusic()
        {
            SoundManager.isSoundOn = !SoundManager.isSoundOn;
            if (SoundManager.isSoundOn)
            {
                musicBtn.image.sprite = musicOn;
            }
            else
            {
                musicBtn.image.sprite = musicOff;
            }
			SoundManager.instance.UpdateMusic();
        }

		public void SelectPaint()
		{
            if(SoundManager.isSoundOn)
            {
                Umeng.Analytics.Event("drawBtn", "声音开");
            }
            else
            {
                Umeng.Analytics.Event("drawBtn", "声音关");
            }
            Umeng.Analytics.PageBegin("Paint");
			SceneManager.LoadSceneAsync("MainMenu");
            SoundManager.instance.PlayBtnSound();
		}

		public void SelectFreeDraw()
		{
            if (SoundManager.isSoundOn)
            {
                Umeng.Analytics.Event("freeDrawBtn", "声音开");
            }
            else
            {
                Umeng.Analytics.Event("freeDrawBtn", "声音关");
            }
			Umeng.Analytics.PageBegin("FreeDraw");
			loading.SetActive(true);
			SceneManager.LoadSceneAsync("FreeDraw");
            SoundManager.instance.PlayBtnSound();
		}

		public void SelectJigsaw()
        {
            if (SoundManager.isSoundOn)
            {
                Umeng.Analytics.Event("jigsawBtn", "声音开");
            }
            else
            {
                Umeng.Analytics.Event("jigsawBtn", "声音关");
            }
			Umeng.Analytics.PageBegin("Jigsaw");
			loading.SetActive(true);
			SceneManager.LoadSceneAsync("LevelSelect");
            SoundManager.instance.PlayBtnSound();
		}

        public void ShowBtns()
        {
			anim.Play("showBtns");
            isBtnsShow = true;
        }

        public void HideBtns()
        {
			anim.Play("hideBtns");
            isBtnsShow = false;
        }

        private void Update()
        {
#if UNITY_ANDROID
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (isBtnsShow)
                {
                    HideBtns();
                }
                else
                {
                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                        {
                            jo.Call("DoExit");
                        }
                    }
                }
            }
#endif
        }
	}
}
