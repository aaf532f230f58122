namespace Chris.Util
{
    /// <summary>
    /// An object that carries a key, such as a numeric ID.
    /// </summary>
    public interface IKeyContainer<K>
    {
        K Key { get; set; }
    }

    /// <summary>
    /// An object that carries an identity, such as a unique name.
    /// </summary>
    public interface IIdentityContainer<I>
    {
        I Identity { get; }
    }

    /// <summary>
    /// An object that can take over the values of another of its kind.
    /// </summary>
    public interface ICopyable<T>
    {
        bool Copy(T other);
    }
}
