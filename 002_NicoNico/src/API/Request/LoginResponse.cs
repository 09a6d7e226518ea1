using System;

namespace NicoNico.API.Request
{
	/// <summary>
	/// ログイン要求の応答を扱うクラスです。
	/// </summary>
	public class LoginResponse
	{
		/// <summary>
		/// Read-only view over a LoginDataSet; every property reads straight from the stored set.
		/// </summary>
		protected LoginDataSet _dataSet;

		/// <summary>
		/// LoginResponseクラスのコンストラクタ。
		/// </summary>
		/// <param name="dataSet"></param>
		public LoginResponse(LoginDataSet dataSet)
		{
			_dataSet = dataSet;
		}

		/// <summary>
		/// メールアドレスを取得します。
		/// </summary>
		public String MailAddress { get { return _dataSet.MailAddress; } }

		/// <summary>
		/// パスワードを取得します。
		/// </summary>
		public String Password { get { return _dataSet.Password; } }

		/// <summary>
		/// ログインに成功したか否かを取得します。
		/// </summary>
		public Boolean LoggedIn { get { return _dataSet.LoggedIn; } }

		/// <summary>
		/// ユーザID。
		/// </summary>
		public String UserId { get { return _dataSet.UserId; } }
	}
}
