using UnityEngine;
using System.Collections;

/// <summary>
/// 튜토리얼의 느낌표와 화살표
/// </summary>
public class game_tutorialMaker : MonoBehaviour
{
	public void ShowExclamationMark(Unit pUnit) { }
	public void AttachGroundArrow(Vector2 kWorldPos) { }
	public void AttachSpArrow() { }
	public void AttachItemBoxArrow() { }
	public void DetachGroundArrows() { }
	public void DetachObjArrows() { }
}
