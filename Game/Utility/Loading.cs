/*
 * Draws a loading overlay from legacy GUITexture and GUIText objects on its own layer and camera,
 * made of three independent parts: a progress bar with tips and a percentage, a two-button message
 * box, and a spinning texture. All state is static. The first Show, ShowBox or ShowRot builds a
 * root that survives scene loads and carries this component, the camera and a GUILayer; each part
 * is then built once and afterwards only toggled. Callers set a target progress, and Update,
 * enabled by CheckEnable only while a part is active, animates the bar toward it, polls box clicks
 * and turns the spinner. Textures come through a replaceable delegate.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;

namespace Utility
{
    [ToLuaMenu]
    public class Loading : MonoBehaviour {

        /// <summary>
        /// Texture names handed to the texture delegate; the default loader looks each one up under
        /// a loading folder.
        /// </summary>
        private static readonly string BLACK_BG_NAME = "Loading_back";
        private static readonly string INIT_BG_NAME = "Loading_base";
        private static readonly string BAR_BG_SP = "Loading_bar_bg";
        private static readonly string BAR_SP = "Loading_bar";
        private static readonly string BOX_BACK_SP = "Loading_bg";
        private static readonly string BOX_BACK_BTN = "Loading_Btn";
        private static readonly string LOAD_ROT = "Loading_rot";

        /// <summary>
        /// Loaded from Resources once, when the class initialises, and set on every text that
        /// createText builds.
        /// </summary>
        private static Font mFont = Resources.Load<Font>("simhei");
        [ToLuaMenu]
        public static string LoadingProgressText = "LOADING...";

        public delegate void LodingCallBack(object arg);

        /// <summary>
        /// Loads a named texture and, when given, assigns it to tex and passes it to loadCall; tex
        /// may be null, as rotInit passes for the spinner.
        /// </summary>
        public delegate void GetTextureDelegate(string name, GUITexture tex, LodingCallBack loadCall = null);
        private static GetTextureDelegate mGetTextureDelegate = defauleGetTexture;

        /// <summary>
        /// Design resolution: the root scales local positions so that 1024 units span the screen
        /// width, and the height in units follows the aspect ratio.
        /// </summary>
        private const int STANDE_WIDTH = 1024;
        private const int STANDE_HEIGHT = 512;
        /// <summary>
        /// Screen height in design units, set by rootInit; for example 1920x1080 gives
        /// 1024*1080/1920 = 576.
        /// </summary>
        private static float mScreenHeight = STANDE_HEIGHT;
        private static float mBackScale = 1f;
        private static string mLastBg = INIT_BG_NAME;

        /// <summary>
        /// Which of the three parts is showing; CheckEnable keeps the component enabled only while
        /// at least one of these is true.
        /// </summary>
        private static bool mIsLoadStart = false;
        private static bool mIsBoxStart = false;
        private static bool mIsRotStart = false;
        /// <summary>
        /// Set by a non-immediate Hide so that loadUpdate hides the bar once the fill reaches the
        /// target.
        /// </summary>
        private static bool mIsDone = false;
        /// <summary>
        /// Target fill in 0..1; the drawn fill is the bar's local x, which loadUpdate moves toward
        /// this value.
        /// </summary>
        private static float mProgress = 0;
        /// <summary>
        /// Time of the previous Update, used both for the bar step and for the spinner angle.
        /// </summary>
        private static float mLastTime = 0;
        //关闭时的回调函数
        private static LodingCallBack mDestroyCall;
        private static object mDestroyCallArg;
        //进度 条下 的tips
        private static string[] mTips;
        private static int mNextTipsIndex = 0;
        private static float mLastTipsTime = 0;
        /// <summary>
        /// Seconds each tip stays on screen before updateTips moves to the next one.
        /// </summary>
        private const float TIPS_SPACE_TIME = 1.5f;

        private static LodingCallBack mBoxSureBtnCall;
        private static LodingCallBack mBoxBackBtnCall;
        private static object mBoxBtnCallArg;

        /// <summary>
        /// Spinner speed in degrees per second, since Update multiplies it by elapsed seconds.
        /// </summary>
        private static float mRotSpeed = 10;
        /// <summary>
        /// Button hit size and button centres, all in screen pixels; boxInit replaces these initial
        /// values.
        /// </summary>
        private static Vector3 mBoxBtnScale = new Vector3(88, 48, 1);
        private static Vector2 mBoxSureBtnPos = new Vector2(70, -40);
        private static Vector2 mBoxBackBtnPos = new Vector2(-70, -40);


        private static float mRotAngle = 0;
        /// <summary>
        /// Screen centre captured when the component is created, used as the spinner's rotation
        /// pivot.
        /// </summary>
        private Vector2 m_rotPivot = new Vector2(Screen.width / 2, Screen.height / 2);
        /// <summary>
        /// Replaced in rootInit by a square sized for the current screen.
        /// </summary>
        private static Rect m_rotPos = new Rect(Screen.width / 2 - 37, Screen.height / 2 - 37, 74, 74);

        private static string mProgressText;
        /// <summary>
        /// When true, loadUpdate snaps the bar straight to the target instead of stepping. Reading
        /// Updating sets it; Progress, Show and reaching the target clear it.
        /// </summary>
        private static bool mIsWaiting = false;

        private static Loading mInstance;
        private static GameObject mRoot;
        private static Camera mCamera;

        private static GameObject mLoadRoot;
        private static GameObject mBoxRoot;

        private static GUITexture mBg;

        private static Transform mPro;
        private static GUIText mTipsText;
        private static GUIText mLoadingText;

        private static GUIText mBoxText;
        private static GUIText mBoxSureBtnText;
        private static GUIText mBoxBackBtnText;

        private static Texture mRotTexture;
        /// <summary>
        /// The overlay's layer and camera depth; the overlay camera draws only this layer, above
        /// cameras of lower depth.
        /// </summary>
        private const int GUILAYER = 29;
        private const int CAMERADEPTH = 10;

        /// <summary>
        /// Coroutine that waits a frame at a time for the file read, then loads the named texture
        /// from the bundle and hands it to tex and loadCall. It unloads the bundle with false so
        /// the loaded texture stays usable. On a read error or a missing bundle it only logs, and
        /// neither tex nor loadCall is touched.
        /// </summary>
        private static IEnumerator doLoadAssetFile(string path, string name, GUITexture tex, LodingCallBack loadCall)
        {
            using (WWW www = new WWW("file:///" + path))
            {
                while (!www.isDone)
                {
                    yield return null;
                }
                if (string.IsNullOrEmpty(www.error))
                {
                    AssetBundle bundle = www.assetBundle;
                    if (bundle != null)
                    {
                        Texture texture = bundle.LoadAsset<Texture>(name);
                        if (tex != null)
                        {
                            tex.texture = texture;
                        }
                        if (loadCall != null)
                        {
                            loadCall(texture);
                        }
                        bundle.Unload(false);
                    }
                    else
                    {
                        Debug.LogError("doLoadAssetFile error !!! " + path);
                    }
                }
                else
                {
                    Debug.LogError("doLoadAssetFile error !!! " + path);
                }
            }
            yield break;
        }

        /// <summary>
        /// Default loader. It prefers persistentDataPath/loading/&lt;name&gt;.unity3d, loaded
        /// asynchronously through a coroutine on the instance, and otherwise loads the Resources
        /// path loading/&lt;name&gt; at once. It does nothing before rootInit has created the
        /// instance; every init method runs rootInit first.
        /// </summary>
        private static void defauleGetTexture(string name,GUITexture tex, LodingCallBack loadCall = null)
        {
            if (mInstance == null)
                return;
            string path = "loading/" + name;
            string filePath = Path.Combine(Application.persistentDataPath, path + ".unity3d");
            if (File.Exists(filePath))
            {
                mInstance.StartCoroutine(doLoadAssetFile(filePath, name, tex, loadCall));
            }
            else
            {
                // The Resources result is null when the texture is missing, and it is passed on as
                // is.
                Texture t = Resources.Load<Texture>(path);
                if (tex != null)
                {
                    tex.texture = t;
                }
                if (loadCall != null)
                {
                    loadCall(t);
                }
            }
        }

        [ToLuaMenu]
        public static void SetTextureDelegate(GetTextureDelegate func)
        {
            mGetTextureDelegate = func;
        }

        [ToLuaMenu]
        public static float CurrentProgress
        {
            get
            {
                return mPro.localPosition.x;
            }
        }

        [ToLuaMenu]
        public static float Progress
        {
            get
            {
                return mProgress;
            }

            set
            {
                mProgress = value;
                mIsWaiting = false;
            }
        }

        /// <summary>
        /// Writes the percentage from the drawn fill, so a fill of 0.25 reads LOADING...25%. It
        /// then either cycles the tips every 1.5 seconds or, when there are no tips, shows a
        /// pending ProText once. It needs the texts that loadInit builds.
        /// </summary>
        private static void updateTips()
        {
            mLoadingText.text = LoadingProgressText + Math.Round(CurrentProgress * 100,2) + "%";

            if (mTips != null && mTips.Length > 0)
            {
                if (mLastTipsTime + TIPS_SPACE_TIME < Time.time)
                {
                    mLastTipsTime = Time.time;

                    // Wraps back to the first tip after the last one, so the tips loop for as long
                    // as the bar shows.
                    if (mNextTipsIndex >= mTips.Length)
                    {
                        mNextTipsIndex = 0;
                    }
                    mTipsText.text = mTips[mNextTipsIndex];
                    ++mNextTipsIndex;
                }
            }
            else
            {
                if (mProgressText != null)
                {
                    mTipsText.text = mProgressText;
                    mProgressText = null;
                }
            }
        }

        [ToLuaMenu]
		public static string[] Tips
        {
            set
            {
                if (mRoot != null)
                {
                    if (value != null)
                    {
                        var list = new System.Collections.Generic.List<string>();
                        var validCoune = 0; 
                        foreach (var item in value)
                        {
                            list.Add(item);
                            validCoune++;
                        }
                        if (validCoune > 0)
                        {
                            mTips = new string[validCoune];
                            for (int i = 0; i < validCoune; i++)
                            {
                                var idx = UnityEngine.Random.Range(0,list.Count);
                                mTips[i] = list[idx];
                                list.RemoveAt(idx);
                            }
                        }
                    }
                    else
                    {
                        mTips = null;
                    }
                    // Restarts the cycle so that the first shuffled tip shows on the refresh
                    // below, once the game has run longer than 1.5 seconds.
                    mNextTipsIndex = 0;
                    mLastTipsTime = 0;

                    updateTips();
                }
                
            }
        }

        [ToLuaMenu]
        public static string ProText
        {
            set
            {
                if (mRoot != null)
                {
                    mProgressText = value;
                    updateTips();
                }
            }
        }

        [ToLuaMenu]
        public static string BackSp
        {
            set
            {
                if (mRoot != null)
                {
                    if (mLastBg != value)
                    {
                        mLastBg = value;
                        if (mBg!=null)
                        {
                            mGetTextureDelegate(value, mBg);
                        }
                    }
                }
            }
        }

        [ToLuaMenu]
        private static void rootInit()
        {
            mRoot = new GameObject("Loading");
            var rootTrans = mRoot.transform;
            rootTrans.localPosition = new Vector3(-10000, 0, -10000);
            // For example, 1920x1080 gives a height of 576 units and a root scale of (1/1024,
            // 1/576).
            mScreenHeight = (float)STANDE_WIDTH * Screen.height / Screen.width;
            mBackScale = mScreenHeight / STANDE_HEIGHT;
            rootTrans.localScale = new Vector3(1f / STANDE_WIDTH, 1f / mScreenHeight, 1f);
            mInstance = mRoot.AddComponent <Loading>();
            UnityEngine.Object.DontDestroyOnLoad(mRoot);

            rootTrans.localPosition = new Vector3(0.5f, 0.5f);
            mRoot.layer = GUILAYER;
            int layerMask = 1 << GUILAYER;
            // Removes the overlay layer from the other cameras so that only the overlay camera
            // draws it; a camera whose mask is exactly that layer keeps it.
            foreach (Camera cam in Camera.allCameras)
            {
                if (cam.cullingMask != layerMask)
                    cam.cullingMask &= ~layerMask;
            }
            mCamera = mRoot.AddComponent<Camera>();
            mCamera.depth = CAMERADEPTH;
            mCamera.cullingMask = layerMask;
            // Clearing only depth keeps the game image underneath; the GUILayer is what draws the
            // GUITexture and GUIText children.
            mCamera.clearFlags = CameraClearFlags.Depth;
            mRoot.AddComponent<GUILayer>();

            // Spinner side in pixels is 74 scaled by the larger of the width and height ratios;
            // 1920x1080 gives max(1.875, 2.109)*74, about 156, centred on screen.
            var rotSize = Mathf.Max(Screen.width / (float)STANDE_WIDTH, Screen.height / (float)STANDE_HEIGHT) * 74;
            m_rotPos = new Rect(Screen.width / 2 - rotSize / 2, Screen.height / 2 - rotSize / 2, rotSize, rotSize);
        }

        /// <summary>
        /// Builds the bar part once. Each element is placed 2 units further in z, so later ones
        /// draw over earlier ones.
        /// </summary>
        private static void loadInit()
        {
            if (mRoot == null)
            {
                rootInit();
            }

            mLoadRoot = createEmpty(mRoot, "loadRoot", Vector3.zero);
            float zIndex = 0;

            var blackTex = createTexture(mLoadRoot, "Black", new Vector3(STANDE_WIDTH + 2, mScreenHeight + 2, 1), Vector3.zero);
            mGetTextureDelegate(BLACK_BG_NAME, blackTex);
            zIndex += 2;

            // The background is sized 1024x768 units whatever the screen height is.
            mBg = createTexture(mLoadRoot, "BG", new Vector3(1024, 768, 1), new Vector3(0, 0, zIndex));
            mGetTextureDelegate(INIT_BG_NAME, mBg);
            zIndex += 2;

            var bgProgress = createTexture(mLoadRoot, "ProgressBg", new Vector3(1026, 52, 1), new Vector3(0, -mScreenHeight / 2 + 26, zIndex));
            mGetTextureDelegate(BAR_BG_SP, bgProgress);
            zIndex += 2;

            // Both texts sit 8 units below the centre of the bar's backing strip at the bottom of
            // the screen.
            float textY = -mScreenHeight / 2 + 26 - 8;

            mTipsText = createText(mLoadRoot, "Tips", 22, new Vector3(0, textY, zIndex));
            mTipsText.anchor = TextAnchor.MiddleCenter;
            zIndex += 2;

            mLoadingText = createText(mLoadRoot, "Loading", 22, new Vector3(-506, textY, zIndex));
            mLoadingText.anchor = TextAnchor.MiddleLeft;
            zIndex += 2;

            // The bar texture's local x is its fill. The parent is shifted one screen width left
            // and scaled to 1024 units, so x = 0 puts the bar fully off the left edge, x = 0.5
            // ends it at the centre, and x = 1 covers the full width.
            var progressEmpty = createEmpty(mLoadRoot, "Progress", new Vector3(-STANDE_WIDTH, -mScreenHeight / 2 + 4, 0));
            progressEmpty.transform.localScale = new Vector3(STANDE_WIDTH, 8, 1);
            var progressTex = createTexture(progressEmpty, "bar", Vector3.one, new Vector3(0, 0, zIndex));
            mPro = progressTex.transform;
            mGetTextureDelegate(BAR_SP, progressTex);
            zIndex += 2;
            
        }
        
        /// <summary>
        /// Builds the message box once, starting at z 100 so that it draws over the bar.
        /// </summary>
        private static void boxInit()
        {
            if (mRoot == null)
            {
                rootInit();
            }

            mBoxRoot = createEmpty(mRoot, "boxRoot", Vector3.zero);
            int depth = 100;

            var backTex = createTexture(mBoxRoot, "backSp", new Vector3(360, 200, 0), new Vector3(0, 0, depth));
            backTex.border = new RectOffset(40, 40, 40, 40);
            mGetTextureDelegate(BOX_BACK_SP, backTex);
            depth += 2;

            mBoxText = createText(mBoxRoot, "BoxText", 22, new Vector3(0, 20, depth));
            mBoxText.anchor = TextAnchor.MiddleCenter;
            depth += 2;

            var btnScale = new Vector3(88, 48, 1);
            // Hit size in pixels, with each button padded by 10 units. Because Screen.height /
            // mScreenHeight equals Screen.width / 1024, a 1920-wide screen gives 98*1.875 = 183.75
            // by 58*1.875 = 108.75 pixels.
            mBoxBtnScale = new Vector3((btnScale.x + 10) * (Screen.width / (float)STANDE_WIDTH),
                (btnScale.y + 10) * (Screen.height / mScreenHeight), 1);

            var surBtnTex = createTexture(mBoxRoot, "surBtnSp", btnScale, new Vector3(70, -40, depth));
            // The button centre in pixels is computed once here from its world position, which
            // equals its viewport position under the root's mapping.
            mBoxSureBtnPos = mCamera.ViewportToScreenPoint(surBtnTex.transform.position);
            mGetTextureDelegate(BOX_BACK_BTN, surBtnTex);
            depth += 2;

            mBoxSureBtnText = createText(mBoxRoot, "SureBtnText", 20, new Vector3(70, -43, depth));
            mBoxSureBtnText.color = Color.yellow;
            mBoxSureBtnText.anchor = TextAnchor.MiddleCenter;
            depth += 2;

            var backBtnTex = createTexture(mBoxRoot, "backBtnSp", btnScale, new Vector3(-70, -40, depth));
            mBoxBackBtnPos = mCamera.ViewportToScreenPoint(backBtnTex.transform.position);
            mGetTextureDelegate(BOX_BACK_BTN, backBtnTex);
            depth += 2;

            mBoxBackBtnText = createText(mBoxRoot, "BackBtnText", 20, new Vector3(-70, -43, depth));
            mBoxBackBtnText.color = Color.yellow;
            mBoxBackBtnText.anchor = TextAnchor.MiddleCenter;
            depth += 2;
            

        }

        private static void onRotTextureLoaded(object obj)
        {
            mRotTexture = obj as Texture;
        }

        /// <summary>
        /// Resets the angle and requests the spinner texture only until one has arrived. An
        /// asynchronous load leaves the texture null until the callback stores it, and OnGUI skips
        /// drawing in the meantime.
        /// </summary>
        private static void rotInit()
        {
            if (mRoot == null)
            {
                rootInit();
            }
            mRotAngle = 0;
            if (mRotTexture == null)
            {
                mGetTextureDelegate(LOAD_ROT, null, onRotTextureLoaded);
            }
        }

        [ToLuaMenu]
        public static bool Updating
        {
            get
            {
                if (mPro.localPosition.x < mProgress)
                {
                    mIsWaiting = true;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        //动画 进度条进度
        private static void loadUpdate()
        {
            // Each frame the fill steps by the elapsed time clamped to 0.02..0.05, never going
            // past the target; at 60 fps that is 0.02 per frame, so a full bar takes about 50
            // frames.
            Vector3 prePos = mPro.localPosition;
            if (prePos.x >= mProgress)
            {
                mIsWaiting = false;
                // A pending Hide completes here once the fill has reached 1.
                if (mIsDone)
                {
                    doLoadHide();
                }
            }
            else
            {
                if (mIsWaiting)
                {
                    prePos.x = mProgress;
                }
                else
                {
                    prePos.x +=  Mathf.Max(Mathf.Min(Time.time - mLastTime, 0.05f), 0.02f);

                    if (prePos.x > mProgress)
                    {
                        prePos.x = mProgress;
                    }
                }
                mPro.localPosition = prePos;
            }
            updateTips();
        }

        private static void boxUpdate()
        {
            // On mouse release, tests each button's pixel rectangle. The sure button takes
            // precedence and returns when it has a callback. Callbacks stay set, so every click
            // fires again until HideBox.
            if (Input.GetKeyUp(KeyCode.Mouse0))
            {
                Vector3 mousePos = Input.mousePosition;
                float xSpace = mBoxBtnScale.x / 2;
                float ySpace = mBoxBtnScale.y / 2;

                float sureBtnX = mBoxSureBtnPos.x;
                float sureBtnY = mBoxSureBtnPos.y;
                if ((mousePos.x > sureBtnX - xSpace) && (mousePos.x < sureBtnX + xSpace) &&
                    (mousePos.y > sureBtnY - ySpace) && (mousePos.y < sureBtnY + ySpace))
                {
                    if (mBoxSureBtnCall!=null)
                    {
                        mBoxSureBtnCall(mBoxBtnCallArg);
                        return;
                    }
                }

                float backBtnX = mBoxBackBtnPos.x;
                float backBtnY = mBoxBackBtnPos.y;
                if ((mousePos.x > backBtnX - xSpace) && (mousePos.x < backBtnX + xSpace) &&
                    (mousePos.y > backBtnY - ySpace) && (mousePos.y < backBtnY + ySpace))
                {
                    if (mBoxBackBtnCall != null)
                    {
                        mBoxBackBtnCall(mBoxBtnCallArg);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the bar part, runs the close callback once and clears it, then lets CheckEnable
        /// disable the component if no other part is showing.
        /// </summary>
        private static void doLoadHide()
        {
            mIsLoadStart = false;
            if (mLoadRoot != null)
            {
                mLoadRoot.SetActive(false);
            }

            if (mDestroyCall!=null)
            {
                mDestroyCall(mDestroyCallArg);
                mDestroyCall = null;
                mDestroyCallArg = null;
            }
            CheckEnable();
        }

        [ToLuaMenu]
        public static void Show(float initPro)
        {
            if (mLoadRoot == null)
            {
                loadInit();
            }
            else
            {
                mLoadRoot.SetActive(true);
            }

            mProgress = Mathf.Clamp(initPro, 0, 1);
            mIsLoadStart = true;
            mIsDone = false;

            Vector3 pos = mPro.localPosition;
            pos.x = 0;
            mPro.localPosition = pos;

            // Resetting the time keeps the first step from using a stale interval.
            mLastTime = Time.time;
            mIsWaiting = false;
            CheckEnable();
        }

        [ToLuaMenu]
        public static void Show(float initPro,string progressText)
        {
            // The setters called below do nothing before the root exists, so Show has to run
            // first.
            Show(initPro);
            ProText = progressText;
        }

        [ToLuaMenu]
        public static void Show(float initPro, string progressText,string bg)
        {
            Show(initPro);
            ProText = progressText;
            BackSp = bg;
        }

        [ToLuaMenu]
        public static void Show(float initPro, string[] tips)
        {
            Show(initPro);
            Tips = tips;
        }

        [ToLuaMenu]
        public static void Show(float initPro, string[] tips, string bg)
        {
            Show(initPro);
            Tips = tips;
            BackSp = bg;
        }

        [ToLuaMenu]
        public static void Hide(bool immeditly = false,LodingCallBack call = null,object arg = null)
        {
            mDestroyCall = call;
            mDestroyCallArg = arg;
            // Hides at once when asked, when no bar was built (only the box or spinner, or
            // nothing, was shown), or when the bar is already full; otherwise the bar fills to 1
            // and loadUpdate hides it.
            if (immeditly || mRoot == null || mPro == null || mPro.localPosition.x == 1)
            {
                doLoadHide();
            }
            else
            {
                // loadUpdate animates the fill to 1 and calls doLoadHide from there.
                mProgress = 1;
                mIsDone = true;
            }
        }

        [ToLuaMenu]
        public static void ShowBox(string str, string sueBtnText, string backBtnText,LodingCallBack sureBtnCall, LodingCallBack backBtnCall = null,object callArg = null)
        {
            if (mBoxRoot == null)
            {
                boxInit();
            }
            else
            {
                mBoxRoot.SetActive(true);
            }

            mBoxSureBtnCall = sureBtnCall;
            mBoxBackBtnCall = backBtnCall;
            mBoxBtnCallArg = callArg;
            mBoxText.text = str;
            mBoxSureBtnText.text = sueBtnText;
            mBoxBackBtnText.text = backBtnText;

            mIsBoxStart = true;
            CheckEnable();
        }

        [ToLuaMenu]
        public static void HideBox()
        {
            mIsBoxStart = false;
            if (mBoxRoot != null)
            {
                mBoxRoot.SetActive(false);
            }
            mBoxSureBtnCall = null;
            mBoxBackBtnCall = null;
            mBoxBtnCallArg = null;
            CheckEnable();
        }

        [ToLuaMenu]
        public static void ShowRot(float speed)
        {
            rotInit();
            mRotSpeed = speed;

            mIsRotStart = true;

            CheckEnable();
        }

        [ToLuaMenu]
        public static void HideRot()
        {
            mIsRotStart = false;
            CheckEnable();
        }

        /// <summary>
        /// Keeps Update and OnGUI running only while some part is active. On enabling it resets the
        /// angle and mLastTime, so the first frame does not add the time spent disabled.
        /// </summary>
        private static void CheckEnable()
        {
            if (mInstance != null)
            {
                if (!mInstance.enabled)
                {
                    if (mIsLoadStart || mIsBoxStart || mIsRotStart)
                    {
                        mRotAngle = 0;
                        mLastTime = Time.time;
                        mInstance.enabled = true;
                    }
                }
                else
                {
                    if (!mIsLoadStart && !mIsBoxStart && !mIsRotStart)
                    {
                        mInstance.enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// mLastTime is updated after the parts run, so both loadUpdate and the spinner see the
        /// interval since the previous frame.
        /// </summary>
        void Update()
        {
            if (mIsLoadStart)
            {
                loadUpdate();
            }

            if (mIsBoxStart)
            {
                boxUpdate();
            }

            if (mIsRotStart)
            {
                mRotAngle += (Time.time - mLastTime) * mRotSpeed;
            }

            mLastTime = Time.time;
        }

        /// <summary>
        /// Rotates the GUI matrix about the captured screen centre and stretches the texture into
        /// the precomputed square.
        /// </summary>
        void OnGUI()
        {
            if (mIsRotStart && mRotTexture != null)
            {
                GUIUtility.RotateAroundPivot(mRotAngle, m_rotPivot);
                GUI.DrawTexture(m_rotPos, mRotTexture, ScaleMode.StretchToFill);
            }
        }

        /// <summary>
        /// The scale set after createEmpty becomes the texture's size in the parent's units.
        /// </summary>
        private static GUITexture createTexture(GameObject parent,string name, Vector3 scale, Vector3 pos)
        {
            GameObject obj = createEmpty(parent, name, pos);
            var tex = obj.AddComponent<GUITexture>();
            obj.transform.localScale = scale;
            return tex;
        }

        private static GUIText createText(GameObject parent, string name, int size, Vector3 pos)
        {
            GameObject obj = createEmpty(parent, name, pos);
            var text = obj.AddComponent<GUIText>();
            text.font = mFont;
            text.fontSize = size;
            return text;
        }

        /// <summary>
        /// Inherits the parent's layer, so every element is drawn only by the overlay camera, and
        /// resets the local transform before placing the object.
        /// </summary>
        private static GameObject createEmpty(GameObject parent, string name,Vector3 pos)
        {
            GameObject obj = new GameObject(name);
            var t = obj.transform;
            if (parent != null)
            {
                t.parent = parent.transform;
                obj.layer = parent.layer;
            }
            t.localPosition = pos;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            return obj;
        }
    }
}
