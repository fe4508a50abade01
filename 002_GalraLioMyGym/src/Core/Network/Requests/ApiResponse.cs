using System;

namespace GalraLio.MyGym.Core.Network.Requests {
	/// <summary>
	/// Обертка над ответом от сервера, содержащая код ответа.
	/// </summary>
	/// <typeparam name="TStatus"> Enum-тип, представляющий Enum с кодами, специфичными для запроса.</typeparam>
	public class ApiResponse<TStatus> : ApiResponse where TStatus : struct {
		/// <summary> Возвращает код ответа, определенный для запроса. </summary>
		/// <remarks>Фактически - результат объединения общих и специфичных кодов, <see cref="ErrorCode"/> возвращает число.</remarks>
		public TStatus Status { get; set; }


		/// <inheritdoc />
		public override bool IsOk => base.IsOk && Convert.ToInt32(Status) == Convert.ToInt32(GenericResponseStatus.Ok);


		/// <inheritdoc />
		/// <remarks>Возвращает общий статус, если он не OK, иначе код из специфичного перечисления.</remarks>
		public override int ErrorCode {
			// The error code mixes two enums: a generic network status when the transport failed,
			// otherwise the request-specific code as its number.
			get {
				if (IsOk) {
					Debug.LogError("Response valid, no error code");
				}
				// Callers must compare against both enums, since a non-OK generic status wins over
				// the specific one.
				return GenericStatus != GenericNetworkStatus.OK ? (int) GenericStatus : Convert.ToInt32(Status);
			}
		}
	}

	/// <summary>
	/// Обертка над ответом от сервера, содержащая код ответа и сами данные.
	/// </summary>
	/// <typeparam name="TStatus"> Enum-тип, представляющий Enum с кодами, специфичными для запроса.</typeparam>
	/// <typeparam name="TResult"> Тип содержимого ответа, приведенный к спроектированному классу с помощью десериализации.</typeparam>
	public class ApiResponse<TStatus, TResult> : ApiResponse<TStatus> where TStatus : struct {
		/// <summary> Возвращает распарсенные данные, пришедшие с сервера. </summary>
		public TResult Result { get; set; }
	}
}
