/*
 * A PropertyAttribute for fields that stores a Type given in its constructor, readable through
 * resourceType.
 */
using System;
using UnityEngine;

public class ResourcesPathAttribute : PropertyAttribute {
	public Type resourceType;
	
	public  ResourcesPathAttribute (Type _type)
	{
		resourceType = _type;
	}
}
