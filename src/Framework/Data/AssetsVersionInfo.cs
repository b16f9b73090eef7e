/*
 * Orders asset version records by their dotted version strings, comparing segment by segment as
 * integers. Both operators return false for a null side, for equal versions, and, after logging an
 * error, for empty strings, differing segment counts or segments that don't parse as numbers. So a
 * case where neither > nor < holds does not prove that two versions are equal.
 */
using System;
using UnityEngine;

public class AssetsVersionInfo : ScriptableObject {
    /// <summary>
    /// The default is "0.0.0"; WEntry.Awake sets it to Application.version for the game's own
    /// record.
    /// </summary>
    public string supportMinVersionCode = "0.0.0";

    public static bool operator >(AssetsVersionInfo leftHandSide, AssetsVersionInfo rightHandSide) {
        // This uses UnityEngine.Object's equality, so a destroyed instance also counts as null
        // here.
        if (leftHandSide == null || rightHandSide == null) {
            return false;
        }

        if (string.IsNullOrEmpty(leftHandSide.supportMinVersionCode) || string.IsNullOrEmpty(rightHandSide.supportMinVersionCode)) {
            Debug.LogError(leftHandSide.supportMinVersionCode + " > " + rightHandSide.supportMinVersionCode + " 判断失败,不符合规则的版本号字符!");
            Console.WriteLine(leftHandSide.supportMinVersionCode + " > " + rightHandSide.supportMinVersionCode + " 判断失败,不符合规则的版本号字符!");
            return false;
        }

        string[] leftCodes = leftHandSide.supportMinVersionCode.Split('.');
        string[] rightCodes = rightHandSide.supportMinVersionCode.Split('.');

        // For example, "1.2" against "1.2.0" is rejected, so neither > nor < holds between them.
        if (leftCodes.Length != rightCodes.Length) {
            Debug.LogError(leftHandSide.supportMinVersionCode + " > " + rightHandSide.supportMinVersionCode + " 判断失败,版本号字符长度不等!");
            Console.WriteLine(leftHandSide.supportMinVersionCode + " > " + rightHandSide.supportMinVersionCode + " 判断失败,版本号字符长度不等!");
            return false;
        }

        bool same = true;

        try {
            int leftVal = 0;
            int rightVal = 0;

            // The first differing segment decides the result. For example, "1.10.0" > "1.9.3" is
            // true because 10 > 9 numerically, even though "10" sorts before "9" as text.
            for (int i = 0; i < leftCodes.Length; i++) {
                // int.Parse throws on text such as "1a", on a blank segment such as the one in
                // "1..2", or on values beyond the int range; the catch turns any of these into
                // false.
                leftVal = int.Parse(leftCodes[i]);
                rightVal = int.Parse(rightCodes[i]);

                if (leftVal != rightVal) {
                    same = false;

                    if (leftVal < rightVal) {
                        return false;
                    }
                    return true;
                }
            }

            // Reached only when every segment matched, so equal versions are not greater.
            if (same) {
                return false;
            }

            return true;
        } catch (Exception) {
            Debug.LogError(leftHandSide.supportMinVersionCode + " > " + rightHandSide.supportMinVersionCode + " 判断失败,不符合规则的版本号字符!");
            Console.WriteLine(leftHandSide.supportMinVersionCode + " > " + rightHandSide.supportMinVersionCode + " 判断失败,不符合规则的版本号字符!");
            return false;
        }
    }

    /// <summary>
    /// Mirrors &gt;, with the segment test reversed; for example, "2.0.1" &lt; "2.1.0" is true
    /// because 0 &lt; 1 in the second segment.
    /// </summary>
    public static bool operator <(AssetsVersionInfo leftHandSide, AssetsVersionInfo rightHandSide) {
        if (leftHandSide == null || rightHandSide == null) {
            return false;
        }

        if (string.IsNullOrEmpty(leftHandSide.supportMinVersionCode) || string.IsNullOrEmpty(rightHandSide.supportMinVersionCode)) {
            Debug.LogError(leftHandSide.supportMinVersionCode + " < " + rightHandSide.supportMinVersionCode + " 判断失败,不符合规则的版本号字符!");
            Console.WriteLine(leftHandSide.supportMinVersionCode + " < " + rightHandSide.supportMinVersionCode + " 判断失败,不符合规则的版本号字符!");
            return false;
        }

        string[] leftCodes = leftHandSide.supportMinVersionCode.Split('.');
        string[] rightCodes = rightHandSide.supportMinVersionCode.Split('.');

        if (leftCodes.Length != rightCodes.Length) {
            Debug.LogError(leftHandSide.supportMinVersionCode + " < " + rightHandSide.supportMinVersionCode + " 判断失败,版本号字符长度不等!");
            Console.WriteLine(leftHandSide.supportMinVersionCode + " < " + rightHandSide.supportMinVersionCode + " 判断失败,版本号字符长度不等!");
            return false;
        }

        bool same = true;

        try {
            int leftVal = 0;
            int rightVal = 0;

            for (int i = 0; i < leftCodes.Length; i++) {
                leftVal = int.Parse(leftCodes[i]);
                rightVal = int.Parse(rightCodes[i]);

                if (leftVal != rightVal) {
                    same = false;

                    if (leftVal > rightVal) {
                        return false;
                    }
                    return true;
                }
            }

            if (same) {
                return false;
            }

            return true;
        } catch (Exception) {
            Debug.LogError(leftHandSide.supportMinVersionCode + " < " + rightHandSide.supportMinVersionCode + " 判断失败,不符合规则的版本号字符!");
            Console.WriteLine(leftHandSide.supportMinVersionCode + " < " + rightHandSide.supportMinVersionCode + " 判断失败,不符合规则的版本号字符!");
            return false;
        }
    }
}
