// Stand-in for InfiniteScroll (recycling scroll list): the list of row objects it holds.
using System.Collections.Generic;
using UnityEngine;

public class InfiniteScroll : MonoBehaviour
{
	public List<GameObject> itemListGo = new List<GameObject>();
}
