/*
 * Class attribute, inherited by subclasses, that carries a name; the parameterless constructor
 * sets it empty.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class PrefabAttribute : Attribute
{
	public PrefabAttribute(){
		_name = string.Empty ;
	}
	
	public PrefabAttribute(string name)
	{
		_name = name;
	}
	
	public string Name
	{
		get { return _name; }
	}
	
	
	private string _name;
}
