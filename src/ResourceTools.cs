/*
 * Adds one entry to a resource dictionary, choosing the Resources-backed class R or the
 * bundle-backed class A by the rule IResourceDB.CreateResource uses.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceTools
{
    public ResourceTools() { }

    public void Add<T , R , A>( ENUM_ResourceType RType,string  ID ,  bool bInResource ,int ResourcePackTime ,  Dictionary<string, T> ResourceDB )  where T : IAssetElement where R : IAssetElement, new()  where A : IAssetElement, new()
    {
        bool bReturn = false;

        if ( RType == ENUM_ResourceType.Resource)
        {
            bReturn = true;
        }
        else
        {

            // 這這裡做一個判斷
            var TempAssert = new A();
            TempAssert.SetName(ID);

            if ( !bInResource )
            {
                ResourceDB.Add( ID , TempAssert as T );
                return;
            }

            // A server version newer than the packed copy keeps A, e.g. version 4 over pack time
            // 2; an equal or older version falls through to R.
            if (  TempAssert.GetAssetVersionInt() >  ResourcePackTime )
            {
                ResourceDB.Add( ID , TempAssert as T );
                return;
            }

            bReturn = true;
        }

        if ( bReturn )
        {
            var TempAssert = new R();
            TempAssert.SetName(ID);
            ResourceDB.Add( ID , TempAssert as T );
            return;
        }

    }

}
