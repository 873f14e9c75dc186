/*
 * Plays sound clips through AudioSource components drawn from pools shared by every instance. Play
 * takes a free source or adds one to this object, records it as in use with a remaining hold time,
 * and loads the clip either asynchronously from asset bundles or at once from Resources. Update
 * counts the hold times down once per frame across all instances and moves an expired source back
 * to the free pool. Names are normalised by CheckSoundPath before they are stored or compared, so
 * lookups and loads use the same .ogg path. Stopping and destroying act on every in-use source,
 * not only this object's.
 */
using UnityEngine;
using System.Collections;
using SLua;
using System;
using System.Collections.Generic;
using Utils;
using UnityEngine.Events;
using asset;

namespace sound
{

    /// <summary>
    /// Hold record for one in-use source: lastTime is the seconds left before it may be recycled,
    /// and name is the normalised path that name lookups compare against.
    /// </summary>
    class AutoDestroyTimeData
    {
        public float lastTime;
        public string name;

        public void UpdateTime(float deltaTime)
        {
            lastTime -= deltaTime;
        }
    }

    //声音组件
    [CustomLuaClass()]
    public class PellaViaGame_SoundEffect : MonoBehaviour
    {
        /// <summary>
        /// Shared enumerator reused by several loops below; each loop reassigns it before walking
        /// the in-use pool.
        /// </summary>
        private static Dictionary<AudioSource, AutoDestroyTimeData>.Enumerator en;   
        //存储正在使用的声音源，以及剩余用多久可以回收  
        private static Dictionary<AudioSource, AutoDestroyTimeData> _listUsingAudio = new Dictionary<AudioSource, AutoDestroyTimeData>();
        private static List<AudioSource> _listUnuseAudio = new List<AudioSource>();//创建可用的声音组件列表

        private static Dictionary<string, int> _dicCount = new Dictionary<string, int>();
        // The pools are shared, so only the first instance to update in a frame counts them down.
        private static int _updatedFrame = -1;

        /// <summary>
        /// Source picked for recycling during one Update pass. Each expired entry overwrites it, so
        /// at most one source, the last expired one found, is recycled per frame.
        /// </summary>
        private AudioSource toRecovery;
        private float autoDestroyTime;

        private AudioSource _csAudio;
        private float _volume = 1.0f;
        private bool _bLoop = false;
        private float _fPerTime = 0;
        private bool _bStop = false;
        private float _fDelay = 0;//延迟时间

        /// <summary>
        /// Read when the clip is ready, not when Play is called, so for an asynchronous load a
        /// value changed in between is the one applied.
        /// </summary>
        public float Delay
        {
            get
            {
                return _fDelay;
            }
            set
            {
                _fDelay = value;
            }
        }

        /// <summary>
        /// Copied onto the source at Play time; later changes do not reach sources already playing.
        /// </summary>
        public float Volume
        {
            get
            {
                return this._volume;
            }
            set
            {
                this._volume = value;
            }
        }

        //从可用列表里找一个可用的
        private AudioSource GetAudioMono()
        {
            AudioSource result;
            // The free pool may hold sources that were added to other objects, so a sound can play
            // from a GameObject other than this one.
            if (_listUnuseAudio.Count > 0)
            {
                result = _listUnuseAudio[0];
                _listUnuseAudio.Remove(result);
            }
            else
            {
                result = this.gameObject.AddComponent<AudioSource>();
            }
            return result;
        }


        //根据声音名字获取某声音组件
        private static AudioSource GetUsingAudio(string name)
        {
            // Returns the first in-use source whose stored path matches; when several play the
            // same sound, dictionary order decides which one.
            string checkPath = CheckSoundPath(name);
            Dictionary<AudioSource, AutoDestroyTimeData>.Enumerator en = _listUsingAudio.GetEnumerator();
            while (en.MoveNext())
            {
                if (en.Current.Value.name.Equals(checkPath))
                {
                    return en.Current.Key;
                }
            }
            return null;
        }

        public static void CloseAudio(string name)
        {
            // Mutes rather than stops, so matching sources stay in the in-use pool until their
            // hold time runs out.
            string checkPath = CheckSoundPath(name);
            Dictionary<AudioSource, AutoDestroyTimeData>.Enumerator en = _listUsingAudio.GetEnumerator();
            while (en.MoveNext())
            {
                if (en.Current.Value.name.Equals(checkPath))
                {
                    en.Current.Key.volume = 0;
                }
            }
        }

        public static void CloseAllAudio()
        {
            // Zero volume on every in-use source; each is still recycled by Update as usual.
            en = _listUsingAudio.GetEnumerator();
            while (en.MoveNext())
            {
                en.Current.Key.volume = 0;
            }
        }


        void Update()
        {
            // Every instance's Update runs, so the frame check keeps the shared hold times from
            // being counted down more than once per frame.
            if (_listUsingAudio.Count == 0 || _updatedFrame == Time.frameCount)
            {
                return;
            }
            _updatedFrame = Time.frameCount;

            en = _listUsingAudio.GetEnumerator();
            while (en.MoveNext())
            {
                // Values are reference objects, so changing lastTime here leaves the dictionary
                // unmodified and the enumerator valid.
                en.Current.Value.UpdateTime(Time.deltaTime);
                // A looping source is held while it plays.
                if (en.Current.Value.lastTime <= 0 && !(en.Current.Key.loop && en.Current.Key.isPlaying))
                {
                    toRecovery = en.Current.Key;
                }
            }

            // Removal waits until the walk ends because removing during enumeration would make
            // MoveNext throw.
            if (toRecovery != null)
            {
                _listUnuseAudio.Add(toRecovery);
                _listUsingAudio.Remove(toRecovery);
                toRecovery = null;
            }
        }

 

        public void Play(string strSoundName, bool bLoop = false, float autoDestroyTime = 0)
        {            
            string checkedPath = CheckSoundPath(strSoundName);
            AudioSource audi = GetAudioMono();

            AutoDestroyTimeData autoTimeData = new AutoDestroyTimeData();
            // A default hold of 3 seconds covers the load and is replaced by clip length plus 0.2
            // s once a clip arrives; for example, a 1.5 s clip holds the source for 1.7 s.
            autoTimeData.lastTime = 3;
            autoTimeData.name = checkedPath;
            //加到正在使用的列表
            _listUsingAudio.Add(audi, autoTimeData);
            // Logs an error when 20 or more sources are held at once.
            if (_listUsingAudio.Count >= 20)
            {
                Debug.LogError("严重警告，长时间不回收的音效超过20个，请确保不要频繁调用超过3s回收的音效");
            }

            //音量
            audi.volume = this.Volume;
            //循环
            audi.loop = bLoop;
            audi.rolloffMode = AudioRolloffMode.Linear;
            audi.playOnAwake = false;

            // An empty name still takes a source and holds it for the default 3 seconds without
            // playing anything.
            if (!strSoundName.Equals(""))
            {                
                if (AssetManager.getInstance().IsStreamingAssets(checkedPath))
                {
                    AssetManager.getInstance().loadAssetAsync(checkedPath, delegate (bool manual, assetloader.TaskBase currentTask)
                    {
                        AssetManager.getInstance().minusAssetbundleRefCount(checkedPath, 1);
                        AudioClip audiCliptmp = (AudioClip) AssetManager.getInstance().getAsset(checkedPath, true);

                        // The source this call took gets the clip, if it is still held for it.
                        AudioSource usingAudio = _listUsingAudio.ContainsKey(audi) && _listUsingAudio[audi] == autoTimeData ? audi : null;
                        // Skips the clip if the hold already ran out while the load was pending.
                        if (usingAudio && audiCliptmp != null && _listUsingAudio[usingAudio].lastTime > 0)
                        {
                            _listUsingAudio[usingAudio].lastTime = audiCliptmp.length + 0.2f;
                            SoundLoadCallback(usingAudio, audiCliptmp);
                        }
                    });
                }
                else
                {
                    // Resources is given the raw name, not the normalised path, and loads
                    // synchronously, so the hold time is set before the next Update.
                    AudioClip audiCliptmp = Resources.Load<AudioClip>(strSoundName);

                    //处理下累积时间
                    if (audiCliptmp != null)
                        autoTimeData.lastTime = audiCliptmp.length + 0.2f;
                    SoundLoadCallback(audi, audiCliptmp);
                }
               
            }
        }

        private void SoundLoadCallback(AudioSource csAudio, AudioClip clip)
        {
            if (clip != null)
            {
                csAudio.clip = clip;
                // Delays under 0.0001 s count as none, and the clip plays at once.
                if (_fDelay > 0.0001f)
                    csAudio.PlayDelayed(_fDelay);
                else
                    csAudio.Play();
            }
        }
        public void PlayLoop(string strSoundName, int nLoopCount, float fPerTime)
        {
            // The coroutine runs on this object, so destroying it stops any later repeats.
            StartCoroutine(PlayLoopCallback(strSoundName, nLoopCount, fPerTime));
        }

        private IEnumerator PlayLoopCallback(string strSoundName, int nLoopCount, float fPerTime)
        {
            // Starts one Play per pass and waits fPerTime seconds before the next; a count of zero
            // or less plays nothing.
            for (int i = 0; i < nLoopCount; i++)
            {

                Play(strSoundName, false, fPerTime);
                yield return new WaitForSeconds(fPerTime);
            }
        }

        public void Stop()
        {      
            // Stops every in-use source in the shared pool, not only those on this object; they
            // stay held until Update recycles them.
            en = _listUsingAudio.GetEnumerator();
            while (en.MoveNext())
            {
                en.Current.Key.Stop();
            }
        }

        void OnDestroy()
        {
            // Stops every in-use source, as Stop does, before this object's own sources are
            // dropped from both pools.
            en = _listUsingAudio.GetEnumerator();
            while (en.MoveNext())
            {
                en.Current.Key.Stop();
            }
            // The sources on this object go with it, so they leave the shared pools.
            foreach (AudioSource source in GetComponents<AudioSource>())
            {
                _listUsingAudio.Remove(source);
                _listUnuseAudio.Remove(source);
            }
        }

        private static string CheckSoundPath(string path)
        {
            // Null or empty names pass through unchanged.
            if (path == null || path.Length == 0)
            {
                return path;
            }
            else if (path.Length <= 4)
            {
                // Names of four characters or fewer always get the extension; for example, "boom"
                // becomes "boom.ogg" when SUF_NAME is empty, or "boom" plus SUF_NAME plus ".ogg"
                // otherwise.
                if (string.IsNullOrEmpty(ClientDefine.SUF_NAME))
                {
                    return string.Format("{0}.ogg", path);
                }
                return string.Format("{0}{1}.ogg", path, ClientDefine.SUF_NAME);
            }
            else if (path.Substring(path.Length - 4).Equals(".ogg"))
            {
                // Names already ending in .ogg are kept as given, and no suffix is added.
                return path;
            }
            // Any other name gets SUF_NAME, when set, and then .ogg appended; for example,
            // "explode" becomes "explode.ogg" with no suffix.
            if (string.IsNullOrEmpty(ClientDefine.SUF_NAME))
            {
                return string.Format("{0}.ogg", path);
            }
            return string.Format("{0}{1}.ogg", path, ClientDefine.SUF_NAME);
        }


        private static int tmpIndex = 0;
    }  
}
