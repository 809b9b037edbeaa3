namespace draraLix.Core.Resources {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически с помощью класса StronglyTypedResourceBuilder
    // посредством такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class CommandLineStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal CommandLineStrings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("draraLix.Resources.CommandLineStrings", typeof(CommandLineStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   подстановок ресурсов с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Доступ к указанному файлу {0} запрещен..
        /// </summary>
        internal static string AccessToTheSpecifiedFile0IsDenied {
            get {
                return ResourceManager.GetString("AccessToTheSpecifiedFile0IsDenied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Псевдоним {0} не верен для опции {1}. Функция bool устанавливается значение {2}, и параметр {3} включен, что запрещает имя длиной более одного символа..
        /// </summary>
        internal static string Alias0IsInvalidForOption1BoolFunctionIsSetTo2AndThe3OptionStyleIsEnabledWhichProhibitsAnyNameLongerThanOneCharacter {
            get {
                return ResourceManager.GetString("Alias0IsInvalidForOption1BoolFunctionIsSetTo2AndThe3OptionStyleIsEnabledWhichProhibits" +
                        "AnyNameLongerThanOneCharacter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя псевдонима {0} уже используется для другой опции..
        /// </summary>
        internal static string AliasName0IsAlreadyInUseByAnotherOption {
            get {
                return ResourceManager.GetString("AliasName0IsAlreadyInUseByAnotherOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на все из опций {0} должны быть указаны..
        /// </summary>
        internal static string AllOfTheOptions0MustBeSpecified {
            get {
                return ResourceManager.GetString("AllOfTheOptions0MustBeSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Аргумент {0} не должен быть меньше, чем {1}..
        /// </summary>
        internal static string Arg0MustNotBeLessThan1 {
            get {
                return ResourceManager.GetString("Arg0MustNotBeLessThan1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на аргумент должен быть больше нуля..
        /// </summary>
        internal static string ArgMustBeGreaterThanZero {
            get {
                return ResourceManager.GetString("ArgMustBeGreaterThanZero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Аргумент должен быть неотрицательным..
        /// </summary>
        internal static string ArgMustBeNonNegative {
            get {
                return ResourceManager.GetString("ArgMustBeNonNegative", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на символы назначения не должны изменяться во время синтаксического анализа в ходе выполнения..
        /// </summary>
        internal static string AssignmentCharactersMustNotBeChangedWhileParseInProgress {
            get {
                return ResourceManager.GetString("AssignmentCharactersMustNotBeChangedWhileParseInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По меньшей мере, одна из опций {0} должна быть указана..
        /// </summary>
        internal static string AtLeastOneOfTheOption0MustBeSpecified {
            get {
                return ResourceManager.GetString("AtLeastOneOfTheOption0MustBeSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По крайней мере, одну из опций {0} можно указать за один раз..
        /// </summary>
        internal static string AtMostOneOfTheOptions0MayBeSpecifiedAtOnce {
            get {
                return ResourceManager.GetString("AtMostOneOfTheOptions0MayBeSpecifiedAtOnce", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Функция bool не может быть установлена в {0}, если включен аргумент {1}, указанный в атрибуте {2} для параметра, который имеет имя длиной более одного символа.
        /// </summary>
        internal static string BoolFunctionCanNotBeSetTo0ForOptionWithANameLongerThanOneCharacterWhenOptionStyle1IsSpecifiedInThe2Attribute {
            get {
                return ResourceManager.GetString("BoolFunctionCanNotBeSetTo0ForOptionWithANameLongerThanOneCharacterWhenOptionStyle1IsSpe" +
                        "cifiedInThe2Attribute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Функция bool не может быть {0}, когда параметр {1} не указан в атрибуте {2}..
        /// </summary>
        internal static string BoolFunctionMayNotBeSetTo0WhenOptionStyle1IsNotSpecifiedInThe2Attribute {
            get {
                return ResourceManager.GetString("BoolFunctionMayNotBeSetTo0WhenOptionStyle1IsNotSpecifiedInThe2Attribute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Функция bool не может быть {0}, когда параметр {1} указан в атрибуте {2}..
        /// </summary>
        internal static string BoolFunctionMayNotBeSetTo0WhenOptionStyle1IsSpecifiedInThe2Attribute {
            get {
                return ResourceManager.GetString("BoolFunctionMayNotBeSetTo0WhenOptionStyle1IsSpecifiedInThe2Attribute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Синтаксис команды недопустим.
        ///{0}.
        /// </summary>
        internal static string DefaultCommandLineExceptionErrorMessage {
            get {
                return ResourceManager.GetString("DefaultCommandLineExceptionErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на необходимое имя опции не указано.
        /// </summary>
        internal static string DefaultMissingOptionNameExceptionMessage {
            get {
                return ResourceManager.GetString("DefaultMissingOptionNameExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на пустое имя опции не допускается.
        /// </summary>
        internal static string EmptyOptionNameIsNotAllowed {
            get {
                return ResourceManager.GetString("EmptyOptionNameIsNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на конец входных данных.
        /// </summary>
        internal static string EndOfInput {
            get {
                return ResourceManager.GetString("EndOfInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обработка файла {0} завершена с ошибкой - указанный файл не существует..
        /// </summary>
        internal static string FileNotFound0 {
            get {
                return ResourceManager.GetString("FileNotFound0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на внутренняя ошибка. Неподдерживаемое требование группы было установлено..
        /// </summary>
        internal static string InternalErrorNonImplementedGroupRequirementSpecified {
            get {
                return ResourceManager.GetString("InternalErrorNonImplementedGroupRequirementSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на внутренняя ошибка: параметр указанный в отрицании не существует. Оба параметра не имеют псевдонимов и следующие имена была использованы: {0}, {1}..
        /// </summary>
        internal static string InternalErrorOptionSpecifiedInProhibitionDoesNotExist {
            get {
                return ResourceManager.GetString("InternalErrorOptionSpecifiedInProhibitionDoesNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на внутренняя ошибка: значение опции устанавливается за пределами допустимого диапазона..
        /// </summary>
        internal static string InternalErrorOptionValueWasSetMoreThanMaxOccursNumberOfTimes {
            get {
                return ResourceManager.GetString("InternalErrorOptionValueWasSetMoreThanMaxOccursNumberOfTimes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внутренняя ошибка: используется не реализованная bool функция {0} в опции {1}..
        /// </summary>
        internal static string InternalErrorUnimplementedBoolFunction0UsedInOption1 {
            get {
                return ResourceManager.GetString("InternalErrorUnimplementedBoolFunction0UsedInOption1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внутренняя ошибка: возвращенный тип токена не исполняется в командной строке..
        /// </summary>
        internal static string InternalErrorUnimplementedTokenTypeReturnedToCommandLineParser {
            get {
                return ResourceManager.GetString("InternalErrorUnimplementedTokenTypeReturnedToCommandLineParser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внутренняя ошибка: не реализованное вертикальное выравнивание используется..
        /// </summary>
        internal static string InternalErrorUnimplementedVerticalAlignmentUsed {
            get {
                return ResourceManager.GetString("InternalErrorUnimplementedVerticalAlignmentUsed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на недопустимые значения перечисления: {0}..
        /// </summary>
        internal static string InvalidEnumerationValue0 {
            get {
                return ResourceManager.GetString("InvalidEnumerationValue0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Недопустимый идентификатор группы параметра. GroupID не должно быть нулевым или пусто.
        ///Ошибка. Параметр {0} с ID {1}.
        /// </summary>
        internal static string InvalidIdOfGroupIdMustNotBeNullOrEmpty {
            get {
                return ResourceManager.GetString("InvalidIdOfGroupIdMustNotBeNullOrEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на недопустимое значение {0} для параметра {1}..
        /// </summary>
        internal static string InvalidValue0ForOption1 {
            get {
                return ResourceManager.GetString("InvalidValue0ForOption1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на недопустимое значение {0} для параметра {1}. Значение должно быть одно из {2}..
        /// </summary>
        internal static string InvalidValue0ForOption1TheValueMustBeOneOf2 {
            get {
                return ResourceManager.GetString("InvalidValue0ForOption1TheValueMustBeOneOf2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на последний элемент в исключительной списка.
        /// </summary>
        internal static string LastItemOfExclusiveList {
            get {
                return ResourceManager.GetString("LastItemOfExclusiveList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на пропущенный закрывающий апостроф..
        /// </summary>
        internal static string MissingClosingQuote {
            get {
                return ResourceManager.GetString("MissingClosingQuote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отсутствует закрывающая кавычка для заключенного в кавычки значения..
        /// </summary>
        internal static string MissingClosingQuoteForQuotedValue {
            get {
                return ResourceManager.GetString("MissingClosingQuoteForQuotedValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на пропущенный закрывающий апостроф для значения {0}..
        /// </summary>
        internal static string MissingClosingQuoteForValue0 {
            get {
                return ResourceManager.GetString("MissingClosingQuoteForValue0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на отсутствует необходимый атрибут для объекта CommandLineManager - CommandLineManagerAttribute..
        /// </summary>
        internal static string MissingRequiredAttributeForACommandLineManagerObjectCommandLineManagerAttribute {
            get {
                return ResourceManager.GetString("MissingRequiredAttributeForACommandLineManagerObjectCommandLineManagerAttribute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на необходимый параметр {0} не указан.
        /// </summary>
        internal static string MissingRequiredOption0 {
            get {
                return ResourceManager.GetString("MissingRequiredOption0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на отсутствует необходимое значение для опции {0}.
        /// </summary>
        internal static string MissingRequiredValueForOption0 {
            get {
                return ResourceManager.GetString("MissingRequiredValueForOption0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на одна из опций {0} должна быть указана.
        /// </summary>
        internal static string OneOfTheOptions0MustBeSpecified {
            get {
                return ResourceManager.GetString("OneOfTheOptions0MustBeSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на в строке {0} в файле {1}.
        /// </summary>
        internal static string OnLine0InFile1 {
            get {
                return ResourceManager.GetString("OnLine0InFile1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Только {0} вхождение значения опции {1} найдено. Согласно существующему правилу опция должна быть установлена по крайней мере {2} раз(а).
        /// </summary>
        internal static string Only0OccurenceSOfOption1FoundItMustBeSpecifiedAtLeast2TimeS {
            get {
                return ResourceManager.GetString("Only0OccurenceSOfOption1FoundItMustBeSpecifiedAtLeast2TimeS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Найдено лишь {0} вхождение значения опции {1}. По существующему правилу опция должна быть непременно задана {2} раз(а)..
        /// </summary>
        internal static string Only0OccurenceSOfOption1FoundItMustBeSpecifiedExactly2TimeS {
            get {
                return ResourceManager.GetString("Only0OccurenceSOfOption1FoundItMustBeSpecifiedExactly2TimeS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Только одна из опций {0} может быть указана..
        /// </summary>
        internal static string OnlyOneOfTheOptions0MayBeSpecified {
            get {
                return ResourceManager.GetString("OnlyOneOfTheOptions0MayBeSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр {0} не может принимать значения..
        /// </summary>
        internal static string Option0DoesNotAcceptAValue {
            get {
                return ResourceManager.GetString("Option0DoesNotAcceptAValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на параметр {0} не может быть координирован с параметром {1}..
        /// </summary>
        internal static string Option0MayNotBeSpecifiedTogetherWithOption1 {
            get {
                return ResourceManager.GetString("Option0MayNotBeSpecifiedTogetherWithOption1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр {0} не может быть установлен больше 1 раза..
        /// </summary>
        internal static string Option0MustNotBeSpecifiedMoreThan1Times {
            get {
                return ResourceManager.GetString("Option0MustNotBeSpecifiedMoreThan1Times", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр {0} не может быть указан несколько раз..
        /// </summary>
        internal static string Option0MustNotBeSpecifiedMultipleTimes {
            get {
                return ResourceManager.GetString("Option0MustNotBeSpecifiedMultipleTimes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на параметры.
        /// </summary>
        internal static string Options {
            get {
                return ResourceManager.GetString("Options", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на заданы конфликтующие опции {0}.
        /// </summary>
        internal static string RedefinitionOfCommandLineOptionWithParameterName01 {
            get {
                return ResourceManager.GetString("RedefinitionOfCommandLineOptionWithParameterName01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на конфликтующих групп определения ID {0}.
        /// </summary>
        internal static string RedefinitionOfGroupWithId01 {
            get {
                return ResourceManager.GetString("RedefinitionOfGroupWithId01", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Недопустимый путь {0}.
        /// </summary>
        internal static string TheSpecifiedPath0IsInvalid {
            get {
                return ResourceManager.GetString("TheSpecifiedPath0IsInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Слишком длинный путь к файлу {0}.
        /// </summary>
        internal static string TheSpecifiedPath0IsTooLong {
            get {
                return ResourceManager.GetString("TheSpecifiedPath0IsTooLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неопределенная опция {0}, указанная в разделе отрицания Опции {1}..
        /// </summary>
        internal static string UndefinedOption0ReferencedFromProhibitionSectionOfOption1 {
            get {
                return ResourceManager.GetString("UndefinedOption0ReferencedFromProhibitionSectionOfOption1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на неожиданный символ {0} в командной строке.
        /// </summary>
        internal static string Unexpected0CharacterOnCommandLine {
            get {
                return ResourceManager.GetString("Unexpected0CharacterOnCommandLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на внезапный конец строки.
        /// </summary>
        internal static string UnexpectedEndOfString {
            get {
                return ResourceManager.GetString("UnexpectedEndOfString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на неизвестный параметр {0}..
        /// </summary>
        internal static string UnknownOption0 {
            get {
                return ResourceManager.GetString("UnknownOption0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Использовать регистр независимо имена.
        /// </summary>
        internal static string UsingCaseInsensitiveNames {
            get {
                return ResourceManager.GetString("UsingCaseInsensitiveNames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Использовать регистр чувствительные имена.
        /// </summary>
        internal static string UsingCaseSensitiveNames {
            get {
                return ResourceManager.GetString("UsingCaseSensitiveNames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение для {0} [{1} {2}] вне диапазона. {3}. {4} ожидается числовое значение между {5} и {6}..
        /// </summary>
        internal static string ValueFor03OutOfRangeExpectedNumericBetween1And2 {
            get {
                return ResourceManager.GetString("ValueFor03OutOfRangeExpectedNumericBetween1And2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Полученное значение было слишком велико или слишком мало для опции {0} типа {1}..
        /// </summary>
        internal static string ValueWasEitherTooLargeOrTooSmallForThisOptionType {
            get {
                return ResourceManager.GetString("ValueWasEitherTooLargeOrTooSmallForThisOptionType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Версия&lt;br&gt;{0}.
        /// </summary>
        internal static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ширина не должна быть меньше, чем 0..
        /// </summary>
        internal static string WidthMustNotBeLessThan0 {
            get {
                return ResourceManager.GetString("WidthMustNotBeLessThan0", resourceCulture);
            }
        }
    }
}
