namespace Sql2Cs
{
    /// <summary>
    /// Wraps one mutable value; Id fixes the wrapped type to long.
    /// </summary>
    public class Variant<T>
    {
        private T m_val;

        public Variant(T val)
        {
            m_val = val;
        }

        public T Value
        {
            set { m_val = value; }
            get { return m_val; }
        }
    }

    public class Id : Variant<long>
    {
        public Id(long val) :
            base(val)
        {
        }
    }
}
