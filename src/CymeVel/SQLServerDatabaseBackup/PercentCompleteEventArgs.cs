using System;

namespace CymeVel.SQLServerDatabaseBackup
{
	/// <summary>
	/// Класс представляет аргументы события PercentComplete, возникающего
	/// при порождении непрерывных изменений в ходе выполнения создания резервной копии
	/// </summary>
	public class PercentCompleteEventArgs : EventArgs
	{
		/// <summary>
		/// Создает экземпляр класса PercentComplete из заданных параметров
		/// </summary>
		public PercentCompleteEventArgs( int percent )
		{
			// Stored as given with no range check, so values outside 0 to 100 reach handlers
			// unchanged.
			this.percent = percent;
		}

		/// <summary>
		/// Приватное поле <see cref="Percent"/>
		/// </summary>
		readonly int percent;
		/// <summary>
		/// Процент полноты отката резервной копии
		/// </summary>
		public int Percent
		{
			get
			{
				return percent;
			}
		}
	}
}
