using System.IO;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Writes and reads go through either a BinaryWriter/BinaryReader or a byte array walked by
/// readIndex; the isMemoryResident flag picks the path for every call, so it must match the mode
/// the stream was opened with.
/// </summary>
public class NSerialization{
	public static int SizeofInt = sizeof(int);
	public static int SizeofShort = sizeof(short);
	public static int SizeofDouble = sizeof(double);
	public static int SizeofFloat = sizeof(float);
	public static int SizeofLong = sizeof(long);
	public static int SizeofUlong = sizeof(ulong);

	BinaryWriter binaryWriter;
	BinaryReader binaryReader;

	bool isMemoryResident;
	FileStream currentFileStream;
	MemoryStream memoryStream;
	byte[] readData;
	int readIndex;
	public string debugLog = string.Empty;

	//
	// these are special markers to aid in object instantiation
	//
	public enum TypeMapEnum : int {UnknownType = -1,
								ObjectType = 0,
								IntType = 1,
								ShortType,
								LongType,
								FloatType,
								DoubleType,
								NativeArrayType,
								StringType,
								UlongType,

								//specific types
								//this is a vector of 3 floats
								Vector3Type = 100,
								Vector2Type,
								Vector4Type,
								QuaternionType,
								ColorType,
								CustomSerializableType   //custom NSerializable object
							  };

	//a mapping of C# type to the Object type <this is used for serialization, we just write to disk the enum TypeMapEnum type
	static Hashtable typeMap;

	//
	// initialize the typeMap
	//
	static NSerialization()
	{
		// The table maps both ways, C# type to marker and marker back to type, so every entry is
		// added twice; adding a type means adding both directions or reads of arrays of it cannot
		// find the element type.
		typeMap = new Hashtable();

		typeMap.Add(typeof(System.Int32), TypeMapEnum.IntType);
		typeMap.Add(TypeMapEnum.IntType, typeof(System.Int32));

		typeMap.Add(typeof(System.Int16), TypeMapEnum.ShortType);
		typeMap.Add(TypeMapEnum.ShortType, typeof(System.Int16));

		typeMap.Add(typeof(System.Int64), TypeMapEnum.LongType);
		typeMap.Add(TypeMapEnum.LongType, typeof(System.Int64));

		typeMap.Add(typeof(System.Single), TypeMapEnum.FloatType);
		typeMap.Add(TypeMapEnum.FloatType, typeof(System.Single));

		typeMap.Add(typeof(double), TypeMapEnum.DoubleType);
		typeMap.Add(TypeMapEnum.DoubleType, typeof(double));

		typeMap.Add(typeof(System.UInt64), TypeMapEnum.UlongType);
		typeMap.Add(TypeMapEnum.UlongType, typeof(System.UInt64));

		typeMap.Add(typeof(Vector3), TypeMapEnum.Vector3Type);
		typeMap.Add(TypeMapEnum.Vector3Type, typeof(Vector3));

		typeMap.Add(typeof(Vector2), TypeMapEnum.Vector2Type);
		typeMap.Add(TypeMapEnum.Vector2Type, typeof(Vector2));

		typeMap.Add(typeof(Vector4), TypeMapEnum.Vector4Type);
		typeMap.Add(TypeMapEnum.Vector4Type, typeof(Vector4));

		typeMap.Add(typeof(Quaternion), TypeMapEnum.QuaternionType);
		typeMap.Add(TypeMapEnum.QuaternionType, typeof(Quaternion));
		
		typeMap.Add(typeof(Color), TypeMapEnum.ColorType);
		typeMap.Add(TypeMapEnum.ColorType, typeof(Color));
		
		typeMap.Add(typeof(string), TypeMapEnum.StringType);
		typeMap.Add(TypeMapEnum.StringType, typeof(string));
	
		// Only the exact NSerializable type is keyed here, so a lookup with a subclass's runtime
		// type misses this entry and falls back to ObjectType.
		typeMap.Add(typeof(NSerializable), TypeMapEnum.CustomSerializableType);
		typeMap.Add(TypeMapEnum.CustomSerializableType, typeof(NSerializable));
	}

	//
	//	This method opens the File pointed to by the given path.
	//
	//	The NSerialization API provides 2 modes that can used:
	//
	//	1)	DIRECT ACCESS 
	//
	//	In this mode, serialization and deserialization go straight to disk, it's compact on your ram,
	//	and it's guaranteed valid for objects of any size (as long as there is space on disk).
	//
	//	The downsides of this method are speed, and the fact that you won't have a conscise version of the file 
	//	at the end of the execution to dump to disk. You need to always close the stream
	//
	//
	//	2) MEMORY RESIDENT
	//
	//	In this mode you will have as many as 2 copies of the stream objects flowing through your application. One
	//	version is a Memory Representation of the stream and the other is the actual stream itself. You have the option
	//	to flush the memory stream to disk
	//
	//	The major benefits of this operation as that of speed. This is perfect of saving state
	//	of levels and replacing game objects <kind of like serializing a full level or tileset>
	//
	//	The downside of this method is the RAM usage.
	//	
	//	IT IS YOUR RESPONSIBILITY to provide buffer overflow protection against reads and writes which
	//	fall outside of an array index.
	//

	public bool OpenRead(string a_pathToFile, bool a_memoryResident)
	{
		// The direct-access path opens a reader on the file; with a_memoryResident true the whole
		// file is read into readData.
		debugLog = string.Empty;
		//cant open another stream if one already exists
		if(binaryReader != null)
		{
			debugLog = "Error: Stream is already locked.";
			NDebug.Log(debugLog);
			return false;
		}
		
		isMemoryResident = a_memoryResident;
		try
		{
			// readIndex is tracked in both modes, but only the memory-resident reads use it to
			// locate data.
			readIndex = 0;
			
				if(!isMemoryResident)
				{
					currentFileStream = File.OpenRead(a_pathToFile);
					binaryReader = new BinaryReader(currentFileStream);
				}
				else
					readData = File.ReadAllBytes(a_pathToFile);
			
		}catch(Exception){}

		// A failed File.OpenRead is swallowed by the catch above, leaving binaryReader null, so
		// the return value is the only sign of failure.
		return binaryReader != null || ( readData != null && readData.Length > 0);
	}
	
	public bool OpenWrite(string a_pathToFile, bool a_memoryResident)
	{
		debugLog = string.Empty;
		isMemoryResident = a_memoryResident;
		
		try
		{
			// File.Create truncates an existing file, so none of its old bytes stay after the new data.
			currentFileStream = File.Create(a_pathToFile);
			
			if(!isMemoryResident){
				debugLog = "Creating DIRECT ACCESS context";
				binaryWriter = new BinaryWriter(currentFileStream);
			}
			else{
				debugLog = "Creating MEMORY RESIDENT context";
				memoryStream = new MemoryStream();
				binaryWriter = new BinaryWriter(memoryStream);
			}
			
		}catch(Exception){}

		// Success only means the file opened; in memory-resident mode nothing reaches it until
		// CloseStream is called with a_flush true.
		return currentFileStream != null;
	}
	
	public void CloseStream(bool a_flush)
	{
		// Flush must run before the streams below are closed, since it copies the memory stream
		// into the still-open file.
		if(a_flush)
			Flush();
		
		if(isMemoryResident && memoryStream != null)
			memoryStream.Close();
		
		if(currentFileStream != null)
			currentFileStream.Close();
		
		if(binaryWriter != null)
			binaryWriter.Close();
		
		// Clearing the reader and writer lets OpenRead and OpenWrite be called again on the same
		// instance.
		binaryWriter = null;
		
		if(binaryReader != null)
			binaryReader.Close();
		
		binaryReader = null;
		currentFileStream = null;
		memoryStream = null;
		readData = null;
	}
	
	//
	//	Returns an object from the stream based on the type indicator, 
	//	this must match the object/data you expect
	//
	public object Deserialize()
	{
			return Deserialize(TypeMapEnum.UnknownType);
	}

	//
	//	This version of Deserialize requires that you know what type of data you are expecting
	//	containing in the stream at the TOC pointed to.
	//
	protected object Deserialize(TypeMapEnum a_type)
	{		
		debugLog = string.Empty;
		// Returns null rather than throwing when no source is open in the current mode.
		if((!isMemoryResident && binaryReader == null) || (isMemoryResident && (readData == null || readData.Length == 0)))
			return null;
		
		object o = null;
		
		TypeMapEnum internalType = a_type;
		
		//read the type of the next object, if we steered into this function dynamically
		if(a_type == TypeMapEnum.UnknownType)
		{
			//determine the index for the read data
			if(!isMemoryResident)
			{
				// Every marked value starts with its TypeMapEnum as a 4-byte int, e.g. a marked
				// int takes 8 bytes: 4 of marker, 4 of value.
				internalType = (TypeMapEnum)binaryReader.ReadInt32();
				readIndex += SizeofInt;
			}
			else
			{
				internalType = (TypeMapEnum)BitConverter.ToInt32(readData, readIndex);
				readIndex += SizeofInt;
			}
		}
		
		switch(internalType)
		{
		// The layout is a marked type-name string followed by whatever that type's own Deserialize
		// reads, matching the type name that NSerializable.Serialize writes.
		case TypeMapEnum.CustomSerializableType:
			//attempt to grab the string representing the type name
			string cstr = Deserialize() as string;
			//find the corresponding Assembly type for it
			Type tn = Type.GetType(cstr);
			//only NSerializable types are stored under this marker
			if(tn == null || tn.IsAbstract || !typeof(NSerializable).IsAssignableFrom(tn))
			{
				debugLog = "Could not find NSerializable type for name :" + cstr;
				NDebug.Log(debugLog);
				// An unresolved name breaks out with o still null, leaving the stream positioned
				// after the name but before the object's own data.
				break;
			}
			//construct an instance of the object
			object inst = Activator.CreateInstance(tn);
			//typecast it to the base class type
			NSerializable nTmp = inst as NSerializable;
			//deserialize its stored data
			nTmp.Deserialize(this);
			//store it away for upward propogation
			o = nTmp;
			break;
		case TypeMapEnum.IntType:
			if(!isMemoryResident)
			{
				o = (Int32)binaryReader.ReadInt32();
				readIndex += SizeofInt;
			}
			else
			{
				o = BitConverter.ToInt32(readData, readIndex);
				readIndex += SizeofInt;
			}
			
			break;
			
		case TypeMapEnum.ShortType:
			
			if(!isMemoryResident)
			{
				o = (Int16)binaryReader.ReadInt16();
				readIndex += SizeofShort;
			}
			else
			{
				o = BitConverter.ToInt16(readData, readIndex);
				readIndex += SizeofShort;
			}
			break;
			
		case TypeMapEnum.LongType:
			
			if(!isMemoryResident)
			{
				o = (Int64)binaryReader.ReadInt64();
				readIndex += SizeofLong;
			}
			else
			{
				o = BitConverter.ToInt64(readData, readIndex);
				readIndex += SizeofLong;
			}
			
			break;
			
		case TypeMapEnum.UlongType:
			
			if(!isMemoryResident)
			{
				o =  binaryReader.ReadUInt64();
				readIndex +=  SizeofUlong;
			}
			else
			{
				o  =  BitConverter.ToUInt64(readData, readIndex);
				readIndex +=  SizeofUlong;
			}
			
			break;
			
		case TypeMapEnum.FloatType:
			if(!isMemoryResident)
			{
				o = (float)binaryReader.ReadSingle();
				readIndex += SizeofFloat;
			}
			else
			{
				o = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
			}
			
			break;
			
		case TypeMapEnum.DoubleType:
			if(!isMemoryResident)
			{
				o = (double)binaryReader.ReadDouble();
				readIndex += SizeofDouble;
			}
			else
			{
				o = BitConverter.ToDouble(readData, readIndex);
				readIndex += SizeofDouble;
			}
			
			break;
			
		case TypeMapEnum.StringType:
			
			if(!isMemoryResident)
			{
				o = binaryReader.ReadString();
				// This adds the character count, not the bytes BinaryReader consumed (length
				// prefix plus encoded bytes), so readIndex is not a byte offset after strings.
				readIndex += ((string)o).Length;
			}
			else
			{
				// The same length-prefixed string that BinaryWriter.Write(string) produces.
				BinaryReader stringReader = new BinaryReader(new MemoryStream(readData, readIndex, readData.Length - readIndex));
				o = stringReader.ReadString();
				readIndex += (int)stringReader.BaseStream.Position;
			}
			
			break;

		case TypeMapEnum.Vector2Type:
			
			Vector2 vec2 = Vector2.one;

			if(!isMemoryResident)
			{
				vec2.x = binaryReader.ReadSingle();
				vec2.y = binaryReader.ReadSingle();
				readIndex += SizeofFloat * 2;
			}
			else
			{
				vec2.x = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
				
				vec2.y = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
			}
			
			o = vec2;
			
			break;

			case TypeMapEnum.Vector3Type:
			
			Vector3 vec3 = Vector3.one;
			
			if(!isMemoryResident)
			{
				vec3.x = binaryReader.ReadSingle();
				vec3.y = binaryReader.ReadSingle();
				vec3.z = binaryReader.ReadSingle();

				readIndex += SizeofFloat * 3;
			}
			else
			{
				vec3.x = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
				
				vec3.y = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
				
				vec3.z = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
			}
			
			o = vec3;
			
			break;
			
		case TypeMapEnum.Vector4Type:
			
			Vector4 vec4 = Vector4.one;

			if(!isMemoryResident)
			{
				vec4.x = binaryReader.ReadSingle();
				vec4.y = binaryReader.ReadSingle();
				vec4.z = binaryReader.ReadSingle();
				vec4.w = binaryReader.ReadSingle();
				readIndex += SizeofFloat * 4;
			}
			else
			{
				vec4.x = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
				
				vec4.y = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
				
				vec4.z = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
				
				vec4.w = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
			}
			
			o = vec4;
			
			break;
			
		case TypeMapEnum.QuaternionType:
			
			Quaternion quaternion = Quaternion.identity;
			
			if(!isMemoryResident)
			{
				quaternion.x = binaryReader.ReadSingle();
				quaternion.y = binaryReader.ReadSingle();
				quaternion.z = binaryReader.ReadSingle();
				quaternion.w = binaryReader.ReadSingle();
				readIndex += SizeofFloat * 4;
			}
			else
			{
				quaternion.x = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
				
				quaternion.y = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
				
				quaternion.z = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
				
				quaternion.w = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
			}
			
			o = quaternion;
			
			break;
			
		case TypeMapEnum.ColorType:
			
			Color color = Color.white;
			
			if(!isMemoryResident)
			{
				color.r = binaryReader.ReadSingle();
				color.g = binaryReader.ReadSingle();
				color.b = binaryReader.ReadSingle();
				color.a = binaryReader.ReadSingle();

				readIndex += SizeofFloat * 4;
			}
			else
			{
				color.r = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
				
				color.g = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
				
				color.b = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
				
				color.a = BitConverter.ToSingle(readData, readIndex);
				readIndex += SizeofFloat;
			}
			
			o = color;
			
			break;

		case TypeMapEnum.NativeArrayType:
			
			{
				TypeMapEnum t = (TypeMapEnum)(int)Deserialize(TypeMapEnum.IntType);
				// Array layout: element marker, element count, then each element without its own
				// marker, matching Serialize with a_markers false.
				int arrayLength = (int)Deserialize(TypeMapEnum.IntType);
				
				ArrayList tmpList = new ArrayList(arrayLength);
				
				for(int i = 0; i < arrayLength; ++i){
					tmpList.Add(Deserialize(t));
				}
				
				// Arrays of custom objects come back as object[], since the mapped type for that
				// marker is the base NSerializable, and so do arrays of arrays and of unmapped types.
				if(t != TypeMapEnum.CustomSerializableType && typeMap.Contains(t))
					o =	tmpList.ToArray((Type)typeMap[t]);
				else
				{
					o = tmpList.ToArray();
				}
			}
			break;
			default: break;
		}

		return o;
	}
	
	//
	//	This function serializes the byte array directly to the binaryWriter, if the writer exists
	//
	public bool SerializeRaw(byte[] a_bytes)
	{
		// Raw bytes carry no marker, so the reader must already know to expect them and how many
		// there are.
		if(binaryWriter == null || a_bytes == null || a_bytes.Length == 0)
			return false;

		binaryWriter.Write(a_bytes);
		return true;
	}

	//
	// Serialize primary function to add a next object to the current stream to the position currently indicated by the TOC
	//
	public bool Serialize(object a_object, bool a_markers)
	{		
		debugLog = string.Empty;
		// Only the file stream is checked, so a failed open in either mode stops writes here.
		if(currentFileStream == null)
		{
			debugLog = "Cannot write to null filestream!";
			return false;
		}
		
		//
		//	don't know if we're dealing with a standard type or custom type yet, so we need to be careful 
		//	when dealing with ObjectTypes <find the type with GetType method -> turn into compatible type (built in or NSerializable)>
		//
		Type oType = a_object.GetType();
		
		
		// Unmapped types give 0, i.e. ObjectType; arrays are then caught below, anything else only
		// logs and writes just its marker.
		TypeMapEnum outputType = (TypeMapEnum)(typeMap.Contains(oType) ? (int)typeMap[oType] : 0);
		
		
		if(a_object is NSerializable) outputType = TypeMapEnum.CustomSerializableType;
		//is it a native array?
		if(outputType == TypeMapEnum.ObjectType && oType.IsArray )
			outputType = TypeMapEnum.NativeArrayType;
		
		int iType = (int)outputType;
					
		//
		//	write the type so we can identify the contents after
		//
		if(a_markers)
		{
			// Markers are off only for array elements, whose single type is written once before
			// them.
			binaryWriter.Write((int)iType);
		}
				
		switch(outputType)
		{
		case TypeMapEnum.IntType:
			binaryWriter.Write((Int32)a_object);
			break;
		case TypeMapEnum.ShortType:
			binaryWriter.Write((Int16)a_object);
			break;
		case TypeMapEnum.LongType:
			binaryWriter.Write((Int64)a_object);
			break;
		case TypeMapEnum.FloatType:
			binaryWriter.Write((float)a_object);
			break;
		case TypeMapEnum.DoubleType:
			binaryWriter.Write((double)a_object);
			break;
		case TypeMapEnum.UlongType:
			binaryWriter.Write((System.UInt64)a_object);
			break;
		case TypeMapEnum.StringType:
			string writeString = (string)a_object;
			binaryWriter.Write(writeString);
			break;
		case TypeMapEnum.NativeArrayType:
			
			//
			//
			//	Serialize a C# array of ANY type (builtin or custom)
			//
			//
			{
			int arrayLength = ((ICollection)a_object).Count;
			Type arrayType = a_object.GetType().GetElementType();
			TypeMapEnum elementOutputType = (TypeMapEnum)(typeMap.Contains(arrayType) ? (int)typeMap[arrayType] : 0);
			
			//try to see if you have an array of objects, and in particular an array of NSerializable
			if(elementOutputType == TypeMapEnum.ObjectType)
			{
				//
				//	if the subarray is also an array, the parser will attempt to steer into this function again
				//
				if( arrayType.IsArray )
				  elementOutputType = TypeMapEnum.NativeArrayType;
				
				//
				//	NOTE: we'll let the programmer control gracefully what happens in the else statement internally
				//	we know for a fact, that if it passes this conditional in this set of if statements that we're dealing
				//	with an array of NSerializable objects
				//
				if( a_object as NSerializable[] != null)
				{
					NDebug.Log("Serializing New NSerializable in NativeArray");
					elementOutputType = TypeMapEnum.CustomSerializableType;
					binaryWriter.Write((int)elementOutputType);
					binaryWriter.Write(arrayLength);
					// Each element's NSerializable.Serialize writes its marked type name before its
					// own data, which the reader resolves per element.
					foreach(NSerializable p in (a_object as NSerializable[]))
					   p.Serialize(this);
					return true; //that's it for now we're done			
				}
			}
			
			//write the internal type of the contained object
			binaryWriter.Write((int)elementOutputType);
			
			//write the length of the array
			binaryWriter.Write(arrayLength);
			
			foreach(object o in (ICollection)a_object){
				Serialize(o, false);
			}
				
			break;
			}
			
		case TypeMapEnum.Vector3Type:
			Vector3 v3 = (Vector3)a_object;
			binaryWriter.Write(v3.x);
			binaryWriter.Write(v3.y);
			binaryWriter.Write(v3.z);
			break;
			
		case TypeMapEnum.Vector2Type:
			Vector2 v2 = (Vector2)a_object;
			binaryWriter.Write(v2.x);
			binaryWriter.Write(v2.y);
			break;
			
		case TypeMapEnum.Vector4Type:
			Vector4 v4 = (Vector4)a_object;
			binaryWriter.Write(v4.x);
			binaryWriter.Write(v4.y);
			binaryWriter.Write(v4.z);
			binaryWriter.Write(v4.w);
			break;
			
		case TypeMapEnum.QuaternionType:
			Quaternion quaternion = (Quaternion)a_object;
			binaryWriter.Write(quaternion.x);
			binaryWriter.Write(quaternion.y);
			binaryWriter.Write(quaternion.z);
			binaryWriter.Write(quaternion.w);
			break;
			
		case TypeMapEnum.ColorType:
			Color color = (Color)a_object;
			binaryWriter.Write(color.r);
			binaryWriter.Write(color.g);
			binaryWriter.Write(color.b);
			binaryWriter.Write(color.a);
			break;
			
		case TypeMapEnum.ObjectType:
			debugLog = "Could not find serialization type for object of type :" + a_object;
			NDebug.Log(debugLog);
			break;
			
		case TypeMapEnum.CustomSerializableType:
			Debug.Log ("Serializing custom serializable with fullname: " + a_object.GetType().FullName);
			(a_object as NSerializable).Serialize(this);
			break;
		
		default:	break;
		}
		
		return true;
	}
	
	public bool Serialize(object a_object){
		return Serialize(a_object, true);
	}
	
	//
	//	The stream is serialized to disk before closure
	//
	bool Flush()
	{
		debugLog = string.Empty;
		if(currentFileStream == null)
		{
			debugLog = "Cannot flush an empty filestream!";
			return false;
		}
		
		if(isMemoryResident)
		{
			// MemoryStream.ToArray still works after Close, so the buffer can be copied out after
			// closing.
			memoryStream.Close ();
			
			byte[] memoryStreamArray = memoryStream.ToArray();
			currentFileStream.Write(memoryStreamArray, 0, memoryStreamArray.Length);
		}
		
		if(currentFileStream != null)
			currentFileStream.Flush();
		
		return true;
	}
}
