namespace PelvovelGuard
{
	/// <summary>
	/// Holds an inventory or game-progress value, read and written only through Get and Set.
	/// </summary>
	public class CSecureVar<T>
	{
		T value;

		public CSecureVar()
		{
		}

		public CSecureVar(T inValue)
		{
			value = inValue;
		}

		public T Get()
		{
			return value;
		}

		public void Set(T inValue)
		{
			value = inValue;
		}
	}
}
