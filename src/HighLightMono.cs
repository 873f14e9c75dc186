/*
 * Tints a UI Image or RawImage to a grey level and can fade it there over time; the class is
 * exported to Lua through SLua. Awake gives the graphic either a static material shared by every
 * graphic in common mode or a private copy of its material. SetHightLight writes a colour whose r,
 * g and b all equal the level into that material. ToHighLight, ToReverse and FromTo only set a
 * target, a direction and a step size, and Update then moves fValue one step per 0.05 s tick until
 * it reaches the target. The static Set method writes the shared material directly, for one object
 * or a whole hierarchy, without needing a component.
 */
using UnityEngine;
using UnityEngine.UI;
using SLua;

[DisallowMultipleComponent]
[CustomLuaClass]
public class HighLightMono : MonoBehaviour {
    /// <summary>
    /// Current grey level (0 gives black, 1 gives white); Update and SetHightLight both write it.
    /// </summary>
    public float fValue = 0.0f;
    Image sprite;
    RawImage raw_sprite;
    private Color tmpColor = new Color();
    /// <summary>
    /// Created once, from the material of the first graphic that needs it, and then reused by all
    /// of them, so a colour written here changes every graphic sharing it, including graphics set
    /// through the static Set.
    /// </summary>
    static Material tmpCommonMat = null;
    static Material reverseMat = null; //普通状态的材质
    /// <summary>
    /// Private copy used when bUseCommonMat is false; it belongs to this component and is destroyed
    /// in OnDestroy.
    /// </summary>
    private Material tmpMyMat = null;
    /// <summary>
    /// Amount added to fValue per 0.05 s tick, not per second.
    /// </summary>
    private float fChangeSpeed = 0.0f;
    private float fToValue;
    /// <summary>
    /// +1 or -1 while a fade runs, 0 when idle.
    /// </summary>
    private float fStep = 0.0f;
    /// <summary>
    /// Collects frame time until one 0.05 s tick has passed.
    /// </summary>
    private float fDeltaTime = 0.0f;

    /// <summary>
    /// Read in Awake to pick the material, so it has to be set before Awake runs, for example in
    /// the inspector.
    /// </summary>
    public bool bUseCommonMat = true;
    // Use this for initialization
    void Awake() {
        // An Image takes priority; a RawImage is only looked up when there is no Image.
        sprite = transform.GetComponent<UnityEngine.UI.Image>();
        if (sprite == null) {
            raw_sprite = transform.GetComponent<UnityEngine.UI.RawImage>();
        }

        // With neither graphic, the component stays inert, and every instance method returns
        // early.
        if (sprite == null && raw_sprite == null) {
            return;
        }

        if(reverseMat != null) {
            reverseMat = sprite != null ? sprite.material : raw_sprite.material;
        }
        if(bUseCommonMat) {
            // Only the first graphic creates the shared copy; later ones reuse it whatever their
            // own material is.
            if (tmpCommonMat == null) {
                tmpCommonMat = sprite != null ? new Material(sprite.material) : new Material(raw_sprite.material);
            }

            if (sprite != null) {
                sprite.material = tmpCommonMat;
            }
            if (raw_sprite != null) {
                raw_sprite.material = tmpCommonMat;
            }
        }else {
            tmpMyMat = sprite != null ? new Material(sprite.material) : new Material(raw_sprite.material);

            if (sprite != null) {
                sprite.material = tmpMyMat;
            }
            if (raw_sprite != null) {
                raw_sprite.material = tmpMyMat;
            }
        }
    }
    /// <summary>
    /// Only the private copy is destroyed; the shared static material stays because other graphics
    /// may still use it.
    /// </summary>
    void OnDestroy() {
        if (tmpMyMat != null) {
            Destroy(tmpMyMat);
        }
    }
    // Update is called once per frame
    void Update() {
        if (fStep != 0.0f) {
            fDeltaTime += Time.deltaTime;
            // Example: fValue 0.5 and ToHighLight(1, 0.1) give fStep 1, so each tick adds 0.1 and
            // the value reaches 1 after about five ticks, roughly a quarter second.
            if (fDeltaTime >= 0.05f) {
                // Resetting to zero rather than subtracting 0.05 drops leftover time, so there is
                // at most one step per frame.
                fDeltaTime = 0.0f;
                fValue += fStep * fChangeSpeed;
                if (fStep < 0.0f) {
                    // Overshoot is clamped to the target, so the fade ends exactly on fToValue and
                    // then stops.
                    if (fValue <= fToValue) {
                        fValue = fToValue;
                        fStep = 0.0f;
                    }
                }
                else if (fStep > 0.0f) {
                    if (fValue >= fToValue) {
                        fValue = fToValue;
                        fStep = 0.0f;
                    }
                }

                SetHightLight(fValue);
            }
        }
    }

    void SetHightLight(float val)
    {
        if(sprite == null && raw_sprite == null) {
            return;
        }
        fValue = val;
        tmpColor.r = val;
        tmpColor.g = val;
        tmpColor.b = val;
        tmpColor.a = 1.0f;
        if(bUseCommonMat) {
            tmpCommonMat.color = tmpColor;
        } else {
            tmpMyMat.color = tmpColor;
        }

        // This exact comparison works for fades because the clamp lands exactly on the target; at
        // level 1 the graphic switches to reverseMat when that is set.
        if (val == 1.0f) {
            if (sprite != null && reverseMat != null) {
                sprite.material = reverseMat;
            }

            if (raw_sprite != null && reverseMat != null) {
                raw_sprite.material = reverseMat;
            }
        }
    }

    public void ToHighLight(float val, float speed) {
        if (sprite == null && raw_sprite == null) {
            return;
        }
        // A speed of zero or below applies the level at once instead of fading.
        if (speed <= 0.0f) {
            SetHightLight(val);
            return;
        }

        fToValue = val;
        // Direction comes from the current fValue; when it already equals the target, the step is
        // -1 and the first tick clamps straight back to the target.
        fStep = fValue < val ? 1 : -1;
        fChangeSpeed = speed;
    }

    public void ToReverse(float speed)
    {
        if (sprite == null && raw_sprite == null) {
            return;
        }
        if (speed <= 0.0f) {
            SetHightLight(1.0f);
            return;
        }

        fToValue = 1.0f;
        fStep = fValue < 1.0f ? 1 : -1;
        fChangeSpeed = speed;
    }

    public void FromTo(float fromeVal, float toVal, float speed)
    {
        if(sprite == null && raw_sprite == null) {
            return;
        }
        if(speed <= 0.0f) {
            SetHightLight(toVal);
            return;
        }

        // The start level is applied first, so the direction below is computed from fromeVal.
        SetHightLight(fromeVal);
        fToValue = toVal;
        fStep = fValue < toVal ? 1 : -1;
        fChangeSpeed = speed;
    }
    
    /// <summary>
    /// Returns the existing component or adds one; DisallowMultipleComponent keeps it to one per
    /// object.
    /// </summary>
    public static HighLightMono GetComponent(GameObject obj)
    {
        HighLightMono com = obj.GetComponent<HighLightMono>();
        if (com == null) {
            com = obj.AddComponent<HighLightMono>();
        }

        return com;
    }

    /// <summary>
    /// Always uses the shared material, whatever bUseCommonMat is on any component.
    /// </summary>
    static void SetOne(UnityEngine.UI.Image sprite, RawImage raw_sprite, float val)
    {
        if (sprite == null && raw_sprite == null) {
            return;
        }

        if(reverseMat != null) {
            reverseMat = sprite != null ? sprite.material : raw_sprite.material;
        }

        if (tmpCommonMat == null) {
            tmpCommonMat = sprite != null ?  new Material(sprite.material) : new Material(raw_sprite.material);
        }

        if (sprite != null) {
            sprite.material = tmpCommonMat;
        }

        if (raw_sprite != null) {
            raw_sprite.material = tmpCommonMat;
        }

        // Because the material is shared, this colour applies to every graphic using tmpCommonMat.
        tmpCommonMat.color = new Color(val, val, val, 1.0f);
    }

    public static void Set(GameObject obj, float val, bool bRecursion)
    {
        if (bRecursion) {
            // GetComponentsInChildren also includes obj itself, and by default it only returns
            // active components.
            Image[] children = obj.GetComponentsInChildren<Image>();
            RawImage[] children2 = obj.GetComponentsInChildren<RawImage>();
            if (children != null && children.Length > 0) {
                for (int i = 0; i < children.Length; ++i) {
                    SetOne(children[i], null, val);
                }
            }
            if (children2 != null && children2.Length > 0) {
                for (int k = 0; k < children2.Length; ++k) {
                    SetOne(null, children2[k], val);
                }
            }
        } else {
            // Without recursion, an Image on obj is preferred, and a RawImage is only used when
            // there is none.
            UnityEngine.UI.Image tmpSprite = obj.GetComponent<UnityEngine.UI.Image>();
            UnityEngine.UI.RawImage raw_sprite = null;
            if (tmpSprite == null) {
                raw_sprite = obj.GetComponent<UnityEngine.UI.RawImage>();
            }
            SetOne(tmpSprite, raw_sprite, val);
        }
    }

    static void ReverseOne(UnityEngine.UI.Image sprite, RawImage raw_sprite)
    {
        if(sprite == null && raw_sprite == null) {
            return;
        }
        if(sprite != null) {
            sprite.material = reverseMat;
        }
        if (raw_sprite != null) {
            raw_sprite.material = reverseMat;
        }
    }
    public static void Reverse(GameObject obj, bool bRecursion)
    {
        if(reverseMat != null) {
            return;
        }
        if (bRecursion) {
            // Same traversal as Set, with each graphic passed to ReverseOne.
            Image[] children = obj.GetComponentsInChildren<Image>();
            RawImage[] children2 = obj.GetComponentsInChildren<RawImage>();
            if (children != null && children.Length > 0) {
                for (int i = 0; i < children.Length; ++i) {
                    ReverseOne(children[i], null);
                }
            }
            if (children2 != null && children2.Length > 0) {
                for (int k = 0; k < children2.Length; ++k) {
                    ReverseOne(null, children2[k]);
                }
            }
        } else {
            UnityEngine.UI.Image tmpSprite = obj.GetComponent<UnityEngine.UI.Image>();
            UnityEngine.UI.RawImage raw_sprite = null;
            if (tmpSprite == null) {
                raw_sprite = obj.GetComponent<UnityEngine.UI.RawImage>();
            }
            ReverseOne(tmpSprite, raw_sprite);
        }
    }

    /// <summary>
    /// The static wrappers reach the instance methods through GetComponent, which adds the
    /// component when it is missing.
    /// </summary>
    public static void ToHighLight(GameObject obj, float val, float speed)
    {
        HighLightMono com = GetComponent(obj);
        com.ToHighLight(val, speed);
    }

    public static void ToReverse(GameObject obj, float speed)
    {
        HighLightMono com = GetComponent(obj);
        com.ToReverse(speed);
    }

    public static void FromTo(GameObject obj, float fromeVal, float toVal, float speed)
    {
        HighLightMono com = GetComponent(obj);
        com.FromTo(fromeVal, toVal, speed);
    }
}
