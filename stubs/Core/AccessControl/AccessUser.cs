// Stand-in for the sign-in service: one local user. It holds no licence: HasLicense always
// answers false, so every licence check of the program stays in force.
using Welririx.Core.Data;

namespace Welririx.Core.AccessControl
{
	public interface IAccessUser
	{
		bool HasLicense(string p_licenseName);
		IDataProvider UsersDefaultProvider { get; }
		IDataProvider GetProvider();
		IUserInfo UserInfo { get; }
	}

	/// <summary>The signed-in user's details.</summary>
	public interface IUserInfo
	{
	}

	/// <summary>The one local user of this machine.</summary>
	public class LocalAccessUser : IAccessUser, IUserInfo
	{
		/// <summary>The licence server is not part of this program: no licence is ever granted.</summary>
		public bool HasLicense(string p_licenseName)
		{
			return false;
		}

		public IDataProvider UsersDefaultProvider
		{
			get { return GetProvider(); }
		}

		public IDataProvider GetProvider()
		{
			return new DataProvider();
		}

		public IUserInfo UserInfo
		{
			get { return this; }
		}
	}
}
