/*
 * Static extension helpers for the rest of the game. They cover event calls that isolate failing
 * handlers, number and time strings for display, list shuffling and random picks, Unity object and
 * transform helpers, and bit flags packed into an int or long. The only mutable state is one
 * shared System.Random. Every ToDecimalDisplay overload funnels into the three-argument version,
 * which splits a value into a scaled mantissa and a unit suffix.
 */
using System;
using System.IO.Compression;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public static class SystemExtensions {

    /// <summary>
    /// Each handler is invoked on its own, so one that throws is logged and the rest still run.
    /// DynamicInvoke wraps handler exceptions in TargetInvocationException, so the logged message
    /// is the wrapper's. A null delegate does nothing.
    /// </summary>
    public static void SafeInvoke(this Delegate x, params object[] args) {
        if (x != null) {
            foreach (Delegate del in x.GetInvocationList()) {
                try {
                    del.DynamicInvoke(args);
                }
                catch (Exception e) {
                    Debug.Log("Event: " + e.Message);
                }
            }
        }

    }

    #region String Extension

    /// <summary>
    /// One suffix per power of 1000: index 0 is thousands, 3 is the fourth power, and the 26
    /// two-letter terms follow, 30 in all.
    /// </summary>
    public static readonly string[] UnitTerms =
	{
		"K", "M", "B", "T",
		"aa", "bb", "cc", "dd", "ee", "ff", "gg", "hh", "ii", "jj", "kk", "ll", "mm",
		"nn", "oo", "pp", "qq", "rr", "ss", "tt", "uu", "vv", "ww", "xx", "yy", "zz"
	};

    public static string ToDecimalDisplay(this long number) {
        return ToDecimalDisplay((double)number);
    }

    public static string ToDecimalDisplay(this int number) {
        return ToDecimalDisplay((double)number);
    }

    /// <summary>
    /// Uses two decimal places by default.
    /// </summary>
    public static string ToDecimalDisplay(this double number) {
        string unitString;
        return ToDecimalDisplay(number, 2, out unitString) + unitString;
    }

    public static string ToDecimalDisplay(this double number, int digit) {
        string unitString;
        return ToDecimalDisplay(number, digit, out unitString) + unitString;
    }

    public static string ToDecimalDisplay(this double number, int digit, out string unitString) {
        try {
            // Values below 1000, negatives included, are floored and get no suffix, so 999.9 shows
            // as "999".
            if (number < 1000) {
                unitString = string.Empty;
                return Math.Floor(number).ToString();
            }
            // unitCount is the digit count of the integer part. For 1234567, log10 is about 6.09,
            // so there are 7 digits, index is (7-1)/3-1 = 1 ("M") and remain is 1 digit before the
            // point.
            int unitCount = (int)Math.Log10(number) + 1;
            var index = (unitCount - 1) / 3 - 1;
            var remain = ((unitCount - 1) % 3) + 1;
            if (index < UnitTerms.Length) {
                unitString = UnitTerms[index];
                // Invariant culture keeps the decimal separator a '.', which the check and the
                // padding below rely on.
                string roundedNum = Math.Round(number / Math.Pow(10, unitCount - remain), digit).ToString(System.Globalization.CultureInfo.InvariantCulture);
                if (!roundedNum.Contains(".")) {
                    roundedNum += ".";
                }
                // Pads to a fixed width of digit + remain + 1 characters. For example, 1500 rounds
                // to "1.5" and pads to "1.50"; 2000 becomes "2", then "2." and then "2.00".
                return roundedNum.PadRight(digit + remain + 1, '0');
            }
            else {
                unitString = string.Empty;
                // Past the last suffix, at 94 or more integer digits, scientific notation is used
                // instead, with digit places in the mantissa.
                return Math.Round(number, digit).ToString("E" + digit);
            }
        } catch (Exception) {
            // Any exception yields the literal "broken" and an empty unit.
            unitString = string.Empty;
            return "broken";
        }
    }

    public static string ToPercentage(this float number) {
        // 0.456f becomes "46%".
        return Mathf.RoundToInt(number * 100) + "%";
    }

    public static string ToTimeFormat(this float time) {
        return ToTimeFormat((int)time);
    }

    public static string ToTimeFormat(this int time) {
        // Hours appear only above 3600 seconds, so exactly 3600 shows as "60:00".
        if (time > 3600) {
            return string.Format("{0:00}:{1:00}:{2:00}", time / 3600, time % 3600 / 60, time % 60);
        } else {
            return string.Format("{0:00}:{1:00}", time / 60, time % 60);
        }
    }

    public static string ToPlayTimeFormat(this int timeinSeconds) {
        // Exactly 86400 stays in hours form as "24h 0m"; seconds are always dropped.
        if (timeinSeconds > 86400) {
            return string.Format("{0}d {1}h {2}m", timeinSeconds / 86400, timeinSeconds % 86400 / 3600, timeinSeconds % 86400 % 3600 / 60);
        } else {
            return string.Format("{0}h {1}m", timeinSeconds / 3600, timeinSeconds % 3600 / 60);
        }
    }

    public static string ToCountdownFormat(this int timeInSeconds) {
        if (timeInSeconds > 86400) {
            // Above one day, 90061 seconds shows as "1d 01:01:01".
            return string.Format("{0}d {1:00}:{2:00}:{3:00}", timeInSeconds / 86400, timeInSeconds % 86400 / 3600, timeInSeconds % 86400 % 3600 / 60, timeInSeconds % 86400 % 3600 % 60);
        } else {
            return string.Format("{0:00}:{1:00}:{2:00}", timeInSeconds / 3600, timeInSeconds % 3600 / 60, timeInSeconds % 3600 % 60);
        }
    }

    public static string ToCountdownSimpleFormat(this int timeInSeconds) {
        if (timeInSeconds > 86400) {
            // Above one day only days and hours remain; shorter spans show HH:MM:SS.
            return string.Format("{0}d {1}h", timeInSeconds / 86400, timeInSeconds % 86400 / 3600);
        } else {
            return string.Format("{0:00}:{1:00}:{2:00}", timeInSeconds / 3600, timeInSeconds % 3600 / 60, timeInSeconds % 3600 % 60);
        }
    }

    #endregion

    #region Convert Methods

    public static int ToInt(this bool self) {
        return self ? 1 : 0;
    }

    /// <summary>
    /// Any value other than 0 or 1 is logged and read as false, so ToInt and ToBool round-trip only
    /// for 0 and 1.
    /// </summary>
    public static bool ToBool(this int self) {
        if (self == 1) {
            return true;
        } else if (self == 0) {
            return false;
        } else {
            Debug.Log("int.ToBool() : int not equal 1 or 0 !");
            return false;
        }
    }

    #endregion

    #region List Extension

    /// <summary>
    /// One generator is shared by Shuffle, GetRandomValue and PopRandomValue.
    /// </summary>
    static System.Random random = new System.Random();
    /// <summary>
    /// Fisher–Yates in place: each step swaps position n with a random index in [0, n], which gives
    /// every ordering equal odds.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list) {
        int n = list.Count;
        while (n > 1) {
            n--;
            int k = random.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    /// <summary>
    /// Get a random value from Range with [start ,end-1]
    /// </summary>
    /// <param name="list">List.</param>
    public static T GetRandomValue<T>(this IList<T> list) {
        // On an empty list, Next(0) returns 0 and the indexer then throws.
        var index = random.Next(list.Count);
        return list[index];
    }

    /// <summary>
    /// Get a random value and remove
    /// </summary>
    /// <param name="list">List.</param>
    public static T PopRandomValue<T>(this IList<T> list) {
        if (list == null || list.Count == 0) throw new Exception("List is null or Count is equal to zero");
        int _count = list.Count;
        // A single item is returned and the list cleared, the same result as the general path.
        if (_count == 1) {
            T _value = list[0];
            list.Clear();
            return _value;
        }
        var index = random.Next(list.Count);
        var value = list[index];
        list.RemoveAt(index);
        return value;
    }

    public static List<T> InverseList<T>(this List<T> list) {
        List<T> newList = new List<T>();
        for(int i=list.Count-1;i>=0;i--) {
            newList.Add(list[i]);
        }
        return newList;
    }

    #endregion

    #region Dictionary Extension

    public static Dictionary<int, T> ConvertKey<T>(this Dictionary<string, T> dic) {
        // Every key must parse as an int, so a key like "a" throws FormatException. Keys that
        // parse to the same int, such as "1" and "01", make ToDictionary throw on the duplicate.
        return dic.ToDictionary(item => Int32.Parse(item.Key), item => item.Value);
    }

    #endregion

    #region GameObject Extension

    public static void SetSortingLayerWithOrder(this GameObject gameObject, string layer, int order, bool includeChild) {
        if (includeChild) {
            // Passing true includes inactive children. GetComponentsInChildren also returns the
            // object's own renderer.
            var renderers = gameObject.GetComponentsInChildren<Renderer>(true);
            foreach (Renderer rend in renderers) {
                rend.sortingLayerName = layer;
                rend.sortingOrder = order;
            }
        } else {
            Renderer rendererToMove = gameObject.GetComponent<Renderer>();
            if (rendererToMove != null) {
                rendererToMove.sortingLayerName = layer;
                rendererToMove.sortingOrder = order;
            }
        }
    }

    public static void SetSortingOrderRecursively(this GameObject gameObject, int order) {
        // Unlike the method above, this skips inactive children.
        var renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer rend in renderers) {
            rend.sortingOrder = order;
        }
    }

    public static GameObject ToInstantiate(this GameObject prefab) {
        var obj = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        return obj;
    }

    public static GameObject ToInstantiate(this GameObject prefab, Transform parent) {
        var obj = ToInstantiate(prefab);
        var tf = obj.transform;
        tf.SetParent(parent);
        // SetParent keeps world scale by default, so localScale is reset to one afterwards.
        tf.localScale = Vector3.one;
        return obj;
    }

    public static GameObject ToInstantiateForUI(this GameObject prefab, Transform parent, bool fullScreen) {
        var obj = ToInstantiate(prefab);
        var rt = obj.transform as RectTransform;
        if (rt) {
            rt.SetParent(parent);
            // Anchors spanning 0 to 1 with zero offsets stretch the object to fill its parent. An
            // object whose transform is not a RectTransform is returned with no parent.
            rt.anchorMax = Vector2.one;
            rt.anchorMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
            rt.offsetMin = Vector2.zero;
            rt.localScale = Vector3.one;
        }
        return obj;
    }

    public static RectTransform rectTransform(this GameObject self) {
        return self.GetComponent<RectTransform>();
    }

    public static void SetActive(this GameObject[] array, bool value) {
        for (int i = 0; i < array.Length; i++) {
            // Only objects whose own active flag differs are changed.
            if (array[i].activeSelf != value) {
                array[i].SetActive(value);
            }
        }
    }

	public static Button CopyButton( this GameObject refButton, Transform parent, bool withAction )
	{	
		var obj = refButton.ToInstantiate( parent );
        var newButton = obj.GetComponent<Button>();
		if(withAction)
			newButton.onClick.AddListener( refButton.GetComponent<Button>().onClick.Invoke );
		// World position is copied after parenting, and SetAsLastSibling draws the copy above its
		// siblings.
		obj.transform.position = refButton.transform.position;
		( obj.transform as RectTransform ).SetAsLastSibling();
		return newButton as Button;
	}

    public static GameObject CopyObject(this GameObject refButton, Transform parent) {
        var obj = refButton.ToInstantiate(parent);
        obj.transform.position = refButton.transform.position;
        (obj.transform as RectTransform).SetAsLastSibling();
        return obj;
    }

    #endregion

    #region Transform Extension

    public static RectTransform ToRectTransform(this Transform transform) {
        if (transform is RectTransform) {
            return transform as RectTransform;
        } else {
            throw new System.InvalidCastException();
        }
    }

    /// <summary>
    /// UI elements report anchoredPosition3D and other transforms report localPosition;
    /// SetCorrectPosition writes the same property, so the two pair up.
    /// </summary>
    public static Vector3 CorrectPosition(this Transform self) {
        var rt = self as RectTransform;
        if (rt != null) {
            return rt.anchoredPosition3D;
        } else {
            return self.localPosition;
        }
    }

    public static void SetCorrectPosition(this Transform self, Vector3 pos) {
        var rt = self as RectTransform;
        if (rt != null) {
            rt.anchoredPosition3D = pos;
        } else {
            self.localPosition = pos;
        }
    }

    public static Transform FindRecursively(this Transform self, string name) {
        // Depth-first: a child's whole subtree is searched before its next sibling, and the first
        // match in that order is returned. Null means there is no match.
        foreach (Transform child in self) {
            if (child.name == name) {
                return child;
            }
            var found = child.FindRecursively(name);
            if (found != null) {
                return found;
            }
        }
        return null;
    }

    public static void SetParentAndKeepScale(this Transform self, Transform parent) {
        Vector3 savedLossyScale = self.lossyScale;
        Vector3 parentLossyScale = parent.lossyScale;
        // The parent's lossy scale is divided by the root's. With a root at 2 and a parent at
        // lossy 4, parentScale is 2, so a child at lossy 2 gets localScale 1.
        Vector3 parentScale = new Vector3(parentLossyScale.x / parent.root.lossyScale.x, parentLossyScale.y / parent.root.lossyScale.y, parentLossyScale.z / parent.root.lossyScale.z);

        self.SetParent(parent);
        self.localScale = new Vector3(savedLossyScale.x / parentScale.x, savedLossyScale.y / parentScale.y, savedLossyScale.z / parentScale.z);
    }

    #endregion

    #region Image extension

    public static void SetOpacity(this Image self, float alpha) {
        self.color = new Color(self.color.r, self.color.g, self.color.b, alpha);
    }

    #endregion Image

    #region Renderer

    public static void SetLayer(this Renderer renderer, string layerName) {
        var id = SortingLayer.NameToID(layerName);
        // An id of 0 leaves the renderer's sorting layer as it is.
        if (id != 0) renderer.sortingLayerID = id;
    }

    public static void SetGameObjectLayer(this GameObject go, string layerName, bool includeChild) {
        var renderer = go.GetComponent<Renderer>();
        if (renderer != null) SetLayer(renderer, layerName);
        if (includeChild) {
            // GetComponentsInChildren includes the object itself, so its renderer is set again
            // here; inactive children are skipped.
            foreach (var item in go.GetComponentsInChildren<Renderer>()) {
                SetLayer(item, layerName);
            }
        }
    }

    #endregion Renderer

    #region Float Extension

    public static float Round(this float value, int digit = 2) {
        var _digit = Mathf.Pow(10, digit);
        // With digit 2, 1.236 becomes RoundToInt(123.6) / 100 = 1.24.
        return Mathf.RoundToInt(value * _digit) / _digit;
    }

    #endregion

    #region Date Extension

    public static bool ValidateDateByStandardCOPPA(this DateTime birthday, int targetAge = 13) {
        // Starts one year short and adds it back once this year's birthday is reached. On the day
        // before the thirteenth birthday the age is 12, so the check fails.
        int age = DateTime.Today.Year - birthday.Year - 1;
        if (DateTime.Today.Month > birthday.Month || (DateTime.Today.Month == birthday.Month && DateTime.Today.Day >= birthday.Day)) {
            age++;
        }
        return age < targetAge ? false : true;
    }

    #endregion

    #region Int extension

    public static int SetRange(this int number, int min, int max) {
        // Clamps to [min, max]; if min is greater than max, min is returned.
        return Mathf.Max(min, Mathf.Min(number, max));
    }

    #endregion

    #region Vector extension

    public static Vector3 ScreenToWorldPoint(this Vector3 mousePosition) {
        // Needs a camera tagged MainCamera. z is zeroed so the point lies on the 2D plane.
        var newVec3 = Camera.main.ScreenToWorldPoint(mousePosition);
        newVec3.z = 0f;
        return newVec3;
    }

    #endregion

    #region Bit Operation Extension

    public static bool GetArrayValue(this int bitArray, int index) {
        // Only the upper bound is checked. C# masks an int shift count to its low five bits, so an
        // index of -1 reads bit 31.
        if (index >= 32) {
            throw new IndexOutOfRangeException("Array index is out of range. Input index " + index + ".");
        }
        return ((bitArray >> index) & 0x1) == 1;
    }

    public static int SetArrayValue(this int bitArray, int index, bool value) {
        if (index >= 32) {
            throw new IndexOutOfRangeException("Array index is out of range. Input index " + index + ".");
        }

        if (value) {
            // Setting bit 3 on 0 gives 8; clearing bit 3 from 15 gives 7.
            return bitArray | (0x1 << index);
        } else {
            return bitArray & ~(0x1 << index);
        }
    }

    public static bool GetArrayValue(this long bitArray, int index) {
        if (index >= 64) {
            throw new IndexOutOfRangeException("Array index is out of range. Input index " + index + ".");
        }
        return ((bitArray >> index) & 0x1L) == 1;
    }

    public static long SetArrayValue(this long bitArray, int index, bool value) {
        if (index >= 64) {
            throw new IndexOutOfRangeException("Array index is out of range. Input index " + index + ".");
        }

        if (value) {
            // 0x1L makes the shift 64-bit; with an int 1, a shift of 40 would act as 40 mod 32 =
            // 8.
            return bitArray | (0x1L << index);
        } else {
            return bitArray & ~(0x1L << index);
        }
    }

    #endregion
}
