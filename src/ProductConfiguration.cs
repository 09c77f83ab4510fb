/*
 * Holds one product's id and its maximum ad count.
 */
using UnityEngine;

public class ProductConfiguration {
	public string id;
	public int maxAdCount;
}
