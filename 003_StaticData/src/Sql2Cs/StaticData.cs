/*
 * Boxes one value in a mutable reference object; Id fixes the type to long.
 */
namespace Sql2Cs {
public class Variant<T> {
	T m_val;
	public T Value {
		set {
			m_val = value;
		}
		get {
			return m_val;
		}
	}
	public Variant(T val) {
		this.m_val = val;
	}
	/// <summary>
	/// Assigning a raw T creates a fresh wrapper each time.
	/// </summary>
	public static implicit operator Variant<T>(T val) {
		return new Variant<T>(val);
	}
}

public class Id : Variant<long> {	
	public Id(long val) : base(val) {
	}
}
}
