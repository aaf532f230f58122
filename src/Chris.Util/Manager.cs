namespace Chris.Util
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// An ordered collection of managed objects.
    /// </summary>
    public class Manager<T> : List<T>
    {
    }

    /// <summary>
    /// An ordered collection of objects that each carry an int key and a string identity.
    /// </summary>
    public class KeyIntIdentityStringManager<T> : Manager<T>
        where T : IKeyContainer<int>, IIdentityContainer<String>
    {
    }
}
