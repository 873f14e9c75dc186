/*
 * Static helpers exposed to Lua for measuring text width, counting color rich-text spans, and
 * small UI and animation chores. The width helpers sum glyph advance values after asking the font
 * to load the glyphs. The rich-text counter walks the string recursively, moving a shared index
 * past each complete span. The canvas, tween, outline and animation helpers act on components
 * found on the given object and skip missing ones where they check.
 */
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
[SLua.CustomLuaClassAttribute]
public class HelperTools
{
    static Font MyFont;

    public static int GetStrFontlen(string str)
    {
        int len = 0;
        // An empty string returns 0 without creating the font.
        if (str.Length == 0)
        {
            return len;
        }
        // One dynamic OS font at size 18, made on the first call, so widths follow this font and
        // not any Text component's font. GetStrFontlenByText measures with a Text's own font.
        if (MyFont == null)
        {
            MyFont = Font.CreateDynamicFontFromOSFont("FZY4JW", 18);
        }
        // Glyphs must be in the font texture before GetCharacterInfo gives their advance.
        MyFont.RequestCharactersInTexture(str);

        for (int i = 0; i < str.Length; i++)
        {
            CharacterInfo info;
            MyFont.GetCharacterInfo(str[i], out info);
            len += info.advance;
        }
        return len;
    }

    /// <summary>
    /// Returns how many complete color spans the string holds, scanning from index 0.
    /// </summary>
    public static int RemoveStringRich(string _str)
    {
        int m_count = 0;
        int index = 0;
        StringRichCount(ref index, _str, ref m_count);
        return m_count;
    }

    public static void StringRichCount(ref int index, string _str, ref int m_count)
    {
        string tempStr = "";
        string tempStr2 = "";

        if (index >= _str.Length)
        {
            return;
        }

        string str = _str.Substring(index, _str.Length - index);

        for (int i = 0; i < str.Length; i++)
        {
            // str does not change inside the loop, so this ends the whole call when fewer than 20
            // characters remain. For example, "<color=red>a</color>" is exactly 20 characters and
            // passes here. Its 13-character tail after "<color=" then fails the next length check,
            // giving a count of 0.
            if (str.Length < 20)
            {
                return;
            }
            // A '<' that does not start "<color=" is passed over and the scan moves to the next
            // character.
            if (str[i] == '<' && i + 7 <= str.Length)
            {
                //判断是否为color
                string richValue = str.Substring(i, 7);
                tempStr = str.Substring(i + 7, str.Length - i - 7);
                if (richValue.Equals("<color="))
                {
                    for (int j = 0; j < tempStr.Length; j++)
                    {
                        if (tempStr.Length < 15)
                        {
                            return;
                        }
                        if (tempStr[j] == '>' && tempStr.Length > 8)
                        {
                            //获取下一个尖括号位置
                            tempStr2 = tempStr.Substring(j + 1, tempStr.Length - j - 1);
                            // Looks for the first "</color>" after the value; once fewer than 8
                            // characters remain, the call ends without counting.
                            for (int m = 0; m < tempStr2.Length; m++)
                            {
                                if (tempStr2.Length - m < 8)
                                {
                                    return;
                                }

                                if (tempStr2[m] == '<')
                                {
                                    //判断是否是</color>
                                    if (tempStr2.Substring(m, 8).Equals("</color>"))
                                    {
                                        m_count++;
                                        // The step is 7 for "<color=", j + 1 for the value and
                                        // '>', then m + 8 for the text and "</color>". For
                                        // "<color=#ff0000>ab</color>" at i = 0, j = 7 and m = 2
                                        // give 7 + 8 + 2 + 8 = 25, which is the full length.
                                        index = index + i + 7 + j + 1 + m + 8;
                                        StringRichCount(ref index, _str, ref m_count);
                                        return;
                                    }
                                }

                            }

                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// 根据字符串和文本组件 获取字符串的宽度
    /// </summary>
    /// <param name="uiText"></param>
    /// <param name="str"></param>
    /// <returns></returns>
    public static float GetStrFontlenByText(Text uiText, string str)
    {
        // Unlike GetStrFontlen, glyphs are requested and measured at this Text's own font size and
        // style.
        uiText.font.RequestCharactersInTexture(str, uiText.fontSize, uiText.fontStyle);
        float len = 0;
        CharacterInfo info;

        for (int i = 0; i < str.Length; i++)
        {
            uiText.font.GetCharacterInfo(str[i], out info, uiText.fontSize, uiText.fontStyle);
            len += info.advance;
        }
        return len;
    }

    /// <summary>
    /// 设置canvas层级  数字是加减法的意思 不是赋值
    /// </summary>
    /// <param name="gameobject"></param>
    /// <param name="order"></param>
    public static void SetCanvas(GameObject gameobject, int order)
    {
        if (gameobject != null)
        {
            Canvas canvas = gameobject.GetComponent<Canvas>();
            if (canvas != null)
            {
                // Adds to the current order: a canvas at 5 given -2 ends at 3.
                canvas.sortingOrder += order;
            }
        }
    }
    /// <summary>
    /// 由RectTransform到指定位置
    /// </summary>
    public static void DoMoveByRectTransform(RectTransform m_rectTransform, Vector2 to)
    {
        // Tweens anchoredPosition through a getter and setter over a fixed 0.5 s.
        DOTween.To(() => m_rectTransform.anchoredPosition,
        x => m_rectTransform.anchoredPosition = x, to, 0.5f);
    }

    /// <summary>
    /// 设置canvas层级  数字当值使用
    /// </summary>
    /// <param name="gameobject"></param>
    /// <param name="order"></param>
    public static void SetCanvasByValue(GameObject gameobject, int order)
    {
        if (gameobject != null)
        {
            Canvas canvas = gameobject.GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.sortingOrder = order;
            }
        }
    }

    /// <summary>
    /// Returns the canvas order plus the offset without changing it, or 0 when the object or its
    /// Canvas is missing, so a 0 result can also be a real sum.
    /// </summary>
    public static int GetCanvasSort(GameObject gameobject, int order)
    {
        if (gameobject != null)
        {
            Canvas canvas = gameobject.GetComponent<Canvas>();
            if (canvas != null)
            {
                return canvas.sortingOrder + order;
            }
            else
            {
                return 0;
            }

        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// 使UI物体进入淡入淡出的效果
    /// </summary>
    /// <param name="gameObject"></param>
    /// <returns></returns>
    public static Tweener DoFacade(GameObject gameObject)
    {
        Graphic image = gameObject.GetComponent<Graphic>();
        if (image != null)
        {
            // Fades to full alpha over 1 s and back, looping endlessly; the returned Tweener lets
            // the caller stop it, and null means no Graphic was found.
            return image.DOFade(1, 1).SetLoops(-1, LoopType.Yoyo);
        }
        return null;
    }


    /// <summary>
    /// Each of the four components is optional, and only those present are recolored.
    /// </summary>
    public static void SetTextColor(GameObject gameObject, Color Maincolor, Color OutLineColor)
    {
        Text ItemText = gameObject.GetComponent<Text>();
        if (ItemText != null)
        {
            ItemText.color = Maincolor;
        }

        Outline outline = gameObject.GetComponent<Outline>();
        if (outline != null)
        {
            outline.effectColor = OutLineColor;
        }

        Outline8 outline8 = gameObject.GetComponent<Outline8>();
        if (outline8 != null)
        {
            outline8.effectColor = OutLineColor;
        }

        OutLineEx outlineEx = gameObject.GetComponent<OutLineEx>();
        if (outlineEx != null)
        {
            outlineEx.OutlineColor = OutLineColor;
        }
    }
    public static void PlayAnimationLoop(Animation ani, string clipName)
    {
        if (ani != null)
        {
            // With no clips there is nothing to play, so it returns before touching the wrap mode.
            if (ani.GetClipCount() == 0)
            {
                return;
            }
            if (ani.wrapMode != WrapMode.Loop)
            {
                ani.wrapMode = WrapMode.Loop;
            }

            // A null or empty name plays the component's default clip instead.
            if (clipName != null && !string.IsNullOrEmpty(clipName))
            {
                ani.enabled = true;
                ani.Play(clipName);
            }
            else
            {
                ani.enabled = true;
                ani.Play();
            }
        }
    }

    public static void StopAnimationAtFirstFrame(Animation ani, string animName)
    {
        if (ani != null)
        {
            AnimationState ans = ani[animName];
            // Playing first makes the state active; rewinding to 0, sampling to apply that pose,
            // then disabling the state leaves the object held on the first frame.
            ani.Play(animName);
            ans.time = 0;
            ani.Sample();
            ans.enabled = false;
        }
    }

    public static void SetQuickOutline(GameObject go, bool isShow, float width)
    {
        // Includes a QuickOutline on go itself as well as those on its active children, and gives
        // each the same state and width.
        var childs = go.GetComponentsInChildren<QuickOutline>();
        for (var i = 0; i < childs.Length; ++i)
        {
            childs[i].enabled = isShow;
            childs[i].OutlineWidth = width;
        }
    }

    public static float AnimatorPlayPercent(Animator anim, int layerIndex = 0)
    {
        // normalizedTime counts loops in its whole part: 1.25 means one full play plus a quarter
        // of the next.
        return anim.GetCurrentAnimatorStateInfo(layerIndex).normalizedTime;
    }
    /// <summary>
    /// 设置一个动画组件在某一个值的状态下
    /// </summary>
    /// <param name="anim">动画组件</param>
    /// <param name="animName">动画名字</param>
    /// <param name="layerIndex">层索引</param>
    /// <param name="value">权重</param>
    public static void SetAnimatorNormalizedTime(Animator anim, string animName, int layerIndex = 0, float value = 0)
    {
        // value reaches Animator.Play as the normalized time to start from, where 0 is the clip's
        // start and 1 its end.
        anim.Play(animName, layerIndex, value);
    }
}
