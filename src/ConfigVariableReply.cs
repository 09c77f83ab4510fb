/*
 * Carries one configuration reply: a version number, product settings, variables and error text.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConfigVariableReply {
	public double MultiVersion;
	public List<ProductConfiguration> ProductConfig;
	public ConfigVariable[] Variables;
	public string Error;
}
