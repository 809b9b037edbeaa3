namespace draraLix.Resources {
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
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Messages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("draraLix.Resources.Messages", typeof(Messages).Assembly);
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
        ///   Ищет локализованную строку, похожую на необходимо неотрицательное значение.
        /// </summary>
        internal static string Argument_RequiredNonNegative {
            get {
                return ResourceManager.GetString("Argument_RequiredNonNegative", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на тип должен быть экземпляром &apos;{0}&apos; класса или любым из его потомков.
        /// </summary>
        internal static string Argument_WrongType {
            get {
                return ResourceManager.GetString("Argument_WrongType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на длина массива слишком мала.
        /// </summary>
        internal static string Array_TooShort {
            get {
                return ResourceManager.GetString("Array_TooShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на обзор&lt;br&gt;сборки&lt;hr&gt;.
        /// </summary>
        internal static string AssemblyNode_Title {
            get {
                return ResourceManager.GetString("AssemblyNode_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на не удалось копировать файл.
        /// </summary>
        internal static string BaseFileCollector_CopyFileError {
            get {
                return ResourceManager.GetString("BaseFileCollector_CopyFileError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на не удалось копировать файл {0} - файл не существует.
        /// </summary>
        internal static string BaseFileCollector_FileDoesNotExist {
            get {
                return ResourceManager.GetString("BaseFileCollector_FileDoesNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на входная строка была не в правильном формате.
        /// </summary>
        internal static string BinHex_InvalidFormat {
            get {
                return ResourceManager.GetString("BinHex_InvalidFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на конфигурация задачи не поддерживает интерфейс ITelemetryNode.
        /// </summary>
        internal static string ConfigurationHelper_NoInterface {
            get {
                return ResourceManager.GetString("ConfigurationHelper_NoInterface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на значение параметра {0} не валидно.
        /// </summary>
        internal static string ConfigurationHelper_ParamInvalid {
            get {
                return ResourceManager.GetString("ConfigurationHelper_ParamInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на требуемый параметр {0} отсутствует в конфигурации.
        /// </summary>
        internal static string ConfigurationHelper_ParamNotFound {
            get {
                return ResourceManager.GetString("ConfigurationHelper_ParamNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на значение {0} должно быть меньше, или равно {1}.
        /// </summary>
        internal static string DoubleValidator_ValueTooHigh {
            get {
                return ResourceManager.GetString("DoubleValidator_ValueTooHigh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на значение {0} должно быть более, или равно {1}.
        /// </summary>
        internal static string DoubleValidator_ValueTooLow {
            get {
                return ResourceManager.GetString("DoubleValidator_ValueTooLow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возврат серии не поддерживается.
        /// </summary>
        internal static string EncoderFallback_RecursiveFallback {
            get {
                return ResourceManager.GetString("EncoderFallback_RecursiveFallback", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cancel.
        /// </summary>
        internal static string ExceptionManager_CollectButtonText {
            get {
                return ResourceManager.GetString("ExceptionManager_CollectButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DraraLix.
        /// </summary>
        internal static string ExceptionManager_CollectCaption {
            get {
                return ResourceManager.GetString("ExceptionManager_CollectCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена.
        /// </summary>
        internal static string ExceptionManager_CollectException {
            get {
                return ResourceManager.GetString("ExceptionManager_CollectException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сбор первичного дампа произошел со следующей ошибкой: {0}.
        ///{1}
        /// </summary>
        internal static string ExceptionManager_CollectFailure {
            get {
                return ResourceManager.GetString("ExceptionManager_CollectFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Первичный дамп сбор завершен успешно.
        ///
        /// {0}
        
        ///Пожалуйста, отправьте информацию.
        /// </summary>
        internal static string ExceptionManager_CollectSuccess {
            get {
                return ResourceManager.GetString("ExceptionManager_CollectSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Первичный дамп необходимый для устранения неисправности не может быть собран. {0}.
        ///{1}
        /// </summary>
        internal static string ExceptionManager_CrashDataCollectorFailure {
            get {
                return ResourceManager.GetString("ExceptionManager_CrashDataCollectorFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пожалуйста, отправьте диагностическую информацию по этой проблеме.
        ///Нажмите &quot;{0}&quot;, чтобы автоматически собирать важную информацию або &quot;{1}&quot; выйти.
        /// </summary>
        internal static string ExceptionManager_DataCollectionInstructions {
            get {
                return ResourceManager.GetString("ExceptionManager_DataCollectionInstructions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пожалуйста, отправьте диагностическую информацию по этой проблеме.
        ///Копия информации записывается в {0}.
        ///Нажмите &apos;{1}&apos;, чтобы автоматически собирать важную информацию, или,
        ///Чтобы собрать информацию самостоятельно, выйдите из приложения, прикрепите {0} к отчету об ошибке, &apos;{2}&apos; для выхода.
        ///.
        /// </summary>
        internal static string ExceptionManager_DataCollectionInstructionsFallback {
            get {
                return ResourceManager.GetString("ExceptionManager_DataCollectionInstructionsFallback", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Второй сбой в самом механизме error reporting. {0}.
        ///{1}
        /// </summary>
        internal static string ExceptionManager_DoubleFault {
            get {
                return ResourceManager.GetString("ExceptionManager_DoubleFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Журнал.
        /// </summary>
        internal static string ExceptionManager_ExitButtonText {
            get {
                return ResourceManager.GetString("ExceptionManager_ExitButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Приложению {0} неожиданно пришлось закрыться. Будете ли вы помочь нам устранить неполадки возникшие проблемы?.
        /// </summary>
        internal static string ExceptionManager_MainInstruction {
            get {
                return ResourceManager.GetString("ExceptionManager_MainInstruction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена...
        /// </summary>
        internal static string ExceptionManager_ProgressCancelling {
            get {
                return ResourceManager.GetString("ExceptionManager_ProgressCancelling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на сбор данных...
        /// </summary>
        internal static string ExceptionManager_ProgressCollecting {
            get {
                return ResourceManager.GetString("ExceptionManager_ProgressCollecting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на отправить данные...
        /// </summary>
        internal static string ExceptionManager_ProgressSending {
            get {
                return ResourceManager.GetString("ExceptionManager_ProgressSending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} отчетов.
        /// </summary>
        internal static string ExceptionManager_Title {
            get {
                return ResourceManager.GetString("ExceptionManager_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неперехваченное исключение:.
        /// </summary>
        internal static string ExceptionManager_UnhandledExLog {
            get {
                return ResourceManager.GetString("ExceptionManager_UnhandledExLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на выражения не поддерживается.
        /// </summary>
        internal static string ExpressionHelper_ExpressionNotSupported {
            get {
                return ResourceManager.GetString("ExpressionHelper_ExpressionNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на FileQueue: не удалось создать выходную директорию {0} с причиной {1}.
        /// </summary>
        internal static string FileQueue_DirectoryCreationFailed {
            get {
                return ResourceManager.GetString("FileQueue_DirectoryCreationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на хэш имеет неверную длину.
        /// </summary>
        internal static string Hash_LengthMismatch {
            get {
                return ResourceManager.GetString("Hash_LengthMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отказано в доступе? Пожалуйста, попробуйте ещё раз в командной строке с правами администратора.
        /// </summary>
        internal static string HttpTelemetryServer_AccessDeniedHint {
            get {
                return ResourceManager.GetString("HttpTelemetryServer_AccessDeniedHint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Content of this resource blocked by HttpTelemetryServer rules..
        /// </summary>
        internal static string HttpTelemetryServer_AssetBlocked {
            get {
                return ResourceManager.GetString("HttpTelemetryServer_AssetBlocked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на HttpTelemetryServer: не удалось найти asset {0}.
        /// </summary>
        internal static string HttpTelemetryServer_AssetNotFound {
            get {
                return ResourceManager.GetString("HttpTelemetryServer_AssetNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на HttpTelemetryServer: delayed exception of HttpListener.GetContext. Обработка запросов была приостановлена..
        /// </summary>
        internal static string HttpTelemetryServer_GetContextException {
            get {
                return ResourceManager.GetString("HttpTelemetryServer_GetContextException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на HttpTelemetryServer: прослушивание URL : {0}.
        /// </summary>
        internal static string HttpTelemetryServer_ListeningOnUrl {
            get {
                return ResourceManager.GetString("HttpTelemetryServer_ListeningOnUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сервер telemetry на базе HTTP не поддерживается на операционной системе, которая не является Windows.
        /// </summary>
        internal static string HttpTelemetryServer_NotSupported {
            get {
                return ResourceManager.GetString("HttpTelemetryServer_NotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Префикс URL не задан, невозможно отобразить данные telemetry.
        /// </summary>
        internal static string HttpTelemetryServer_NoUrl {
            get {
                return ResourceManager.GetString("HttpTelemetryServer_NoUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на HttpTelemetryServer: не удалось выполнить запрос.
        /// </summary>
        internal static string HttpTelemetryServer_ProcessRequestException {
            get {
                return ResourceManager.GetString("HttpTelemetryServer_ProcessRequestException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на HttpTelemetryServer: {0} обработка.
        /// </summary>
        internal static string HttpTelemetryServer_RequestHandled {
            get {
                return ResourceManager.GetString("HttpTelemetryServer_RequestHandled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на запрошенная операция требует возможность записи.
        /// </summary>
        internal static string InvalidOperation_ReadOnly {
            get {
                return ResourceManager.GetString("InvalidOperation_ReadOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на значение &apos;Arbiter&apos; должен быть типа &apos;IMultiQueueArbiter&apos; или типа потомка, инстанцированного из этого типа.
        /// </summary>
        internal static string MultiQueue_ArbiterNoInterface {
            get {
                return ResourceManager.GetString("MultiQueue_ArbiterNoInterface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на MultiQueueTaskDistributor: арбитр, имящий имя: {0} неизвестного типа.
        /// </summary>
        internal static string MultiQueue_ArbiterUnkType {
            get {
                return ResourceManager.GetString("MultiQueue_ArbiterUnkType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на значение {0} должно отличаться от нуля.
        /// </summary>
        internal static string NotNullDoubleValidator_ValueMustNotBeNull {
            get {
                return ResourceManager.GetString("NotNullDoubleValidator_ValueMustNotBeNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на формат строка &apos;{0}&apos; недопустимо.
        /// </summary>
        internal static string Path_InvalidFormatString {
            get {
                return ResourceManager.GetString("Path_InvalidFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формат плюрального спецификация строки недопустима.
        /// </summary>
        internal static string PluralsExpander_InvalidFormatString {
            get {
                return ResourceManager.GetString("PluralsExpander_InvalidFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на значение {0} должно быть больше, или равно 0.
        /// </summary>
        internal static string PositiveDoubleValidator_ValueMustBeNonNegative {
            get {
                return ResourceManager.GetString("PositiveDoubleValidator_ValueMustBeNonNegative", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на идентификатор процесса: &lt;b&gt;{0}&lt;/b&gt;.
        /// </summary>
        internal static string ProcessNode_PID {
            get {
                return ResourceManager.GetString("ProcessNode_PID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на время выполнения: &lt;b&gt;{0}&lt;/b&gt;.
        /// </summary>
        internal static string ProcessNode_RunningTime {
            get {
                return ResourceManager.GetString("ProcessNode_RunningTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на время запуска: &lt;b&gt;{0}&lt;/b&gt;.
        /// </summary>
        internal static string ProcessNode_StartTime {
            get {
                return ResourceManager.GetString("ProcessNode_StartTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на процесс&lt;br&gt;({0}).
        /// </summary>
        internal static string ProcessNode_Title {
            get {
                return ResourceManager.GetString("ProcessNode_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на значение емкости должно быть больше, или равно размеру.
        /// </summary>
        internal static string RingBuffer_CapacityGeSize {
            get {
                return ResourceManager.GetString("RingBuffer_CapacityGeSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на кольцевой буфер вместе с внутренней рабочей памятью переполнил указатель переменной целого типа без знака.
        /// </summary>
        internal static string RingBuffer_CountOverflow {
            get {
                return ResourceManager.GetString("RingBuffer_CountOverflow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на кольцевой буфер пустой.
        /// </summary>
        internal static string RingBuffer_Empty {
            get {
                return ResourceManager.GetString("RingBuffer_Empty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на кольцевой буфер уже заполнен.
        /// </summary>
        internal static string RingBuffer_Full {
            get {
                return ResourceManager.GetString("RingBuffer_Full", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на в кольцевом буфере не достаточно элементов.
        /// </summary>
        internal static string RingBuffer_NotEnoughItems {
            get {
                return ResourceManager.GetString("RingBuffer_NotEnoughItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на метод «{0}», не поддерживается.
        /// </summary>
        internal static string RingBuffer_NotSupported {
            get {
                return ResourceManager.GetString("RingBuffer_NotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TaskQueue: задача перешла в неверном состоянии.
        /// </summary>
        internal static string TaskQueue_InvalidState {
            get {
                return ResourceManager.GetString("TaskQueue_InvalidState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на задача уже в очереди.
        /// </summary>
        internal static string TaskQueue_TaskAlreadyInQueue {
            get {
                return ResourceManager.GetString("TaskQueue_TaskAlreadyInQueue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на владелец задачи уже установлен.
        /// </summary>
        internal static string TaskQueue_TaskOwnerSet {
            get {
                return ResourceManager.GetString("TaskQueue_TaskOwnerSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на объект =&gt; имя идентификатор не поддерживается.
        /// </summary>
        internal static string TaskQueue_UnsupportedIdentifyingObject {
            get {
                return ResourceManager.GetString("TaskQueue_UnsupportedIdentifyingObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на диспетчер telemetry уже инициализирован.
        /// </summary>
        internal static string TelemetryManager_AlreadyInitialized {
            get {
                return ResourceManager.GetString("TelemetryManager_AlreadyInitialized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на операция TelemetryManager является недопустимой, сервер уже запущен.
        /// </summary>
        internal static string TelemetryManager_InvalidOpRunning {
            get {
                return ResourceManager.GetString("TelemetryManager_InvalidOpRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TelemetryManager: нет сервера для запуска.
        /// </summary>
        internal static string TelemetryManager_NoServerToStart {
            get {
                return ResourceManager.GetString("TelemetryManager_NoServerToStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TelemetryManager: нет сервера, чтобы остановить.
        /// </summary>
        internal static string TelemetryManager_NoServerToStop {
            get {
                return ResourceManager.GetString("TelemetryManager_NoServerToStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TelemetryManager: сервер объект не создался, не может продолжаться.
        /// </summary>
        internal static string TelemetryManager_ServerCreationFail {
            get {
                return ResourceManager.GetString("TelemetryManager_ServerCreationFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TelemetryManager: сервер отказался запуститься...
        /// </summary>
        internal static string TelemetryManager_ServerRefusedToStart {
            get {
                return ResourceManager.GetString("TelemetryManager_ServerRefusedToStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TelemetryManager: сервер отказался остановиться....
        /// </summary>
        internal static string TelemetryManager_ServerRefusedToStop {
            get {
                return ResourceManager.GetString("TelemetryManager_ServerRefusedToStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TelemetryManager: запущен {0} сервер.
        /// </summary>
        internal static string TelemetryManager_ServerStarted {
            get {
                return ResourceManager.GetString("TelemetryManager_ServerStarted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TelemetryManager: остановлен {0} сервер.
        /// </summary>
        internal static string TelemetryManager_ServerStopped {
            get {
                return ResourceManager.GetString("TelemetryManager_ServerStopped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TelemetryManager: не удалось запустить сервер {0}.
        /// </summary>
        internal static string TelemetryManager_ServerStartFail {
            get {
                return ResourceManager.GetString("TelemetryManager_ServerStartFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TelemetryManager: не удалось остановить сервер {0}.
        /// </summary>
        internal static string TelemetryManager_ServerStopFail {
            get {
                return ResourceManager.GetString("TelemetryManager_ServerStopFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TelemetryNodeCollection: ключ уже существует в группе.
        /// </summary>
        internal static string TelemetryNodeCollection_KeyAlreadyInCollection {
            get {
                return ResourceManager.GetString("TelemetryNodeCollection_KeyAlreadyInCollection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TelemetryNodeCollection: узел уже существует в группе.
        /// </summary>
        internal static string TelemetryNodeCollection_NodeAlreadyInCollection {
            get {
                return ResourceManager.GetString("TelemetryNodeCollection_NodeAlreadyInCollection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на сервер telemtry уже запущен.
        /// </summary>
        internal static string TelemetryServer_AlreadyRunning {
            get {
                return ResourceManager.GetString("TelemetryServer_AlreadyRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на сервер telemtry не запущен.
        /// </summary>
        internal static string TelemetryServer_NotRunning {
            get {
                return ResourceManager.GetString("TelemetryServer_NotRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на тип возвращаемый pNativeData должен быть System.IntPtr.
        /// </summary>
        internal static string UTF8Marshaler_WrongType {
            get {
                return ResourceManager.GetString("UTF8Marshaler_WrongType", resourceCulture);
            }
        }
    }
}
