/*
 * Unity component that only carries a public integer Type, set per object.
 */
using UnityEngine; using System.Collections;namespace App{public class MaterialSelect:MonoBehaviour{
public int Type;}}
