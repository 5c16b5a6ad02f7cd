namespace ZalvoLio.Model
{
	/// <summary>
	/// The enum is Serializable, so its numeric values end up in serialized data. Renumbering would
	/// change what data that is already stored reads back as.
	/// </summary>
	[System.Serializable]
	public enum TypeTemplate
	{
		/// <summary>
		/// 活动
		/// </summary>
		Activity =0,

		/// <summary>
		/// 费用
		/// </summary>
		Fee =1,

		/// <summary>
		/// 合同
		/// </summary>
		Contract =2,

		/// <summary>
		/// 服务
		/// </summary>
		Service =3,
		ActivityCopyTempleate,
		Comment,
		ExpenseTypeOnEdit,
		FeeApply,
		Form,
	}
}
