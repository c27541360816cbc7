/*
 * Unity component that stores a single public integer, num, on its object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class dot_script : MonoBehaviour
{
	public int num;
}
