using UnityEngine;

/** 
 * NSerializable.cs
 * NitroLib Serializable Component.  
 *  
 * For serialization, the serializable object's constructor MUST! be empty (without parameters).
 * This component is a core part of the serialization library.  However
 * this often restricts the parameters to the constructor and makes the object
 * either unusable or require 2 steps in order to create the proper object for
 * use.
 **/ 
public class NSerializable {

	/**
	 * NSerializable
	 * Constructor
	 **/
	public NSerializable() {

	}
	/*
     Called when serialized
     */
	public virtual void Serialize(NSerialization a_serialization) {
		// The assembly-qualified type name is written first so the matching type can be created
		// when reading back. Subclasses should call this before writing their own fields.
		string type = this.GetType().AssemblyQualifiedName;
		a_serialization.Serialize(type);
	}
    /*
     Deserialize function, called when deserialized
     */
	public virtual void Deserialize(NSerialization a_serialization) {

	}
}
