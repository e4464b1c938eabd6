/*
 * Base for named models: the name is set once by constructor, the parameterless constructor
 * throws, and getData returns a dictionary entry, throwing on a null dictionary or missing key.
 */
using GarraVel;
using System.Collections.Generic;

public class BaseModel {
	private string _name;
	public string name {
		get { return _name; }
	}
	public BaseModel () {
		throw new System.Exception("Need to register name");
	}

	public BaseModel(string name) {
		_name = name;
	}

	protected BaseData getData(int index, Dictionary<int, BaseData> container) {
		BaseData data = null;
		if (container != null && container.TryGetValue(index, out data)) {
			return data;
		} else {
			throw new System.Exception("Data not exist");
		}
	}
}
