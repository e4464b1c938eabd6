/*
 * Base for the payload-backed data types. FillData checks the runtime type and dispatches to the
 * matching protected fillData overload, which subclasses override for the shape they expect; an
 * overload that is not overridden does nothing. Clone makes a shallow copy.
 */
using System;
using System.Reflection;
using Amf;

public class BaseData
{
    public BaseData()
    {
    }

    public virtual void FillData(object data)
    {
        if (data is Amf3Array)
        {
            fillData((Amf3Array)data);
        }
        else if (data is Amf3Object)
        {
            fillData((Amf3Object)data);
        }
        else
        {
            // Any other type, null included, throws.
            throw new Exception("Wrong data type");
        }
    }

    protected virtual void fillData(Amf3Array data)
    {
    }

    protected virtual void fillData(Amf3Object data)
    {
    }

    public void setProperty(string name,object property)
    {
        MemberInfo[] members = GetType().GetMember(name);
    }

    public BaseData Clone()
    {
        return (BaseData)this.MemberwiseClone();
    }
    
    protected T valid<T>(T value)
    {
        if (value == null)
        {
            return default(T);
        }
        
        return value;
    }
}
