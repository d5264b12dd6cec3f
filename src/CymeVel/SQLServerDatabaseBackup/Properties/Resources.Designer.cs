/// <summary>
///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
/// </summary>
// Класс создан автоматически классом StronglyTypedResourceBuilder
// посредством такого средства как ResGen или Visual Studio.
// Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
// с параметром /str или перестройте свой проект VS.
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
internal sealed class ResourceMessages
{
	private static global::System.Resources.ResourceManager resourceMan;

	private static global::System.Globalization.CultureInfo resourceCulture;

	/// <summary>
	///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
	/// </summary>
	internal static global::System.Resources.ResourceManager GetResourceManager()
	{
		if (object.ReferenceEquals(resourceMan, null))
		{
			global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CymeVel.SQLServerDatabaseBackup.Properties.Resources", typeof(ResourceMessages).Assembly);
			resourceMan = temp;
		}
		return resourceMan;
	}

	/// <summary>
	///   Возвращает культуру, используемую при обращениях к ресурсу с помощью этого класса ресурса со строгой типизацией.
	/// </summary>
	internal static global::System.Globalization.CultureInfo GetResourceCulture()
	{
		return resourceCulture;
	}

	/// <summary>
	///   Перезаписывает свойство CurrentUICulture текущего потока для всех
	///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
	/// </summary>
	internal static void SetResourceCulture(global::System.Globalization.CultureInfo value)
	{
		resourceCulture = value;
	}

    /// <summary>
    ///   Ищет локализованную строку, похожую на Ошибка при создании резервной копии базы данных &apos;{0}&apos;.
    /// Подробнее: {1}.
    /// </summary>
    internal static string GetBackupCreationErrorMessage()
    {
        return GetResourceManager().GetString("BackupCreationErrorLocalized", resourceCulture);
    }

    /// <summary>
    ///   The script that upgrades the legacy configuration database to version 2.
    /// </summary>
    internal static string GetVersion2UpgradeScript()
    {
        return GetResourceManager().GetString("Version2UpgradeScript", resourceCulture);
    }

    /// <summary>
    ///   The script that upgrades the legacy configuration database to version 3.
    /// </summary>
    internal static string GetVersion3UpgradeScript()
    {
        return GetResourceManager().GetString("Version3UpgradeScript", resourceCulture);
    }
}
