using UnityEngine;
using System.Collections;

/// <summary>
/// 로비 씬
/// </summary>
public class slobby_sceneMaker : MonoBehaviour
{
	public void ConnectionFail() { }
	public void FullRoomError() { }
	public void Connected() { }
}
