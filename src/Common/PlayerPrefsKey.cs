/*
 * Empty MonoBehaviour; MyDefine declares a separate nested PlayerPrefsKey enum.
 */
using UnityEngine;

public class PlayerPrefsKey : MonoBehaviour 
{

}
