/*
 * Steps the sibling Animator forward one frame whenever this component is enabled.
 */
using UnityEngine;

public class AnimatorUpdate : MonoBehaviour
{

	void OnEnable()
	{
        GetComponent<Animator>().Update(Time.deltaTime );
	}
}
