/*
 * Picks one string for the device language and writes it into the Text component on the same
 * object each time the object is enabled. The system language is mapped to an index from 0 to 9.
 * That index reads from the inspector-filled Text array, or from the built-in Override array when
 * OverrideText is set. Both arrays follow the same language order.
 */
using UnityEngine;
using I2.Loc;
/// <summary>
/// This class is in charge of changing the culture based on the user language :)
/// </summary>
public class CustomLocalisation : MonoBehaviour
{
    /// <summary>
    /// Inspector strings indexed like the switch below: 0 English, 1 French, 2 German, 3 Spanish, 4
    /// Portuguese, 5 Russian, 6 Korean, 7 Italian, 8 Turkish, 9 Japanese.
    /// </summary>
    public string[] Text;
    /// <summary>
    /// When true, the built-in Override strings are used instead of Text.
    /// </summary>
    public bool OverrideText = false;
    /// <summary>
    /// Ten fixed texts, one per language, asking for permission to store the game's update file on
    /// the SD card. They follow the same order as the index switch, so English is entry 0 and
    /// Japanese is entry 9.
    /// </summary>
    string[] Override = { "We request you our permissions to save game update file in your SD card device, based on Android Permissions Policy. \n \n [Photo, Media, File Access] Permissions include SD card permissions. The permissions are not used for other purposes and protect your privacy other than gaming. \n \n You can also give permission in the app settings of Age of Pirates. \n \n *The name in [] may vary slightly depending upon your device type.",
    "Nous vous demandons à nos autorisations d'enregistrer le fichier de mise à jour du jeu votre appareil de carte SD, basée sur la politique Android Autorisations. \n \n [Photo, médias, accès aux fichiers] Les autorisations comprennent la carte SD autorisations. Les autorisations ne sont pas utilisées à d'autres fins et protéger votre vie privée autre que les jeux. \n \n Vous pouvez également donner l'autorisation dans les paramètres de l'application de Age of Pirates. \n \n * Le nom [] peut varier légèrement en fonction de votre type d'appareil.",
    "Wir bitten Sie, unsere Rechte Spiel-Update-Datei speichern in SD-Karten-Gerät, basierend auf Android Berechtigungen Politik. \n \n [Foto, Medien, Dateien] Berechtigungen umfassen SD-Karte Berechtigungen. Die Berechtigungen werden nicht für andere Zwecke verwendet und schützen Sie Ihre Privatsphäre anderer als Gaming. \n \n Sie können auch die Erlaubnis in den App-Einstellungen von Age of Pirates geben. \n \n * Der Name in [] kann leicht in Abhängigkeit von Ihrem Gerätetyp variiert.",
    "Le solicitamos a nuestros permisos para guardar el archivo de actualización del juego en su dispositivo de tarjeta SD, basado en Android Política de Permisos. \n \n [Foto, medios de comunicación, acceso a archivos] Los permisos incluyen la tarjeta SD permisos. Los permisos no se utilizan para otros fines y proteger su privacidad aparte de apostar. \n \n También se puede dar el permiso en la configuración de aplicaciones de edad de piratas. \n \n * El nombre en [] puede variar ligeramente dependiendo de su tipo de dispositivo.",
    "Pedimos que nossos permissões para salvar o arquivo de atualização do jogo em o dispositivo de cartão SD, baseado em Android Política de permissões. \n \n [Foto, Mídia, acesso a arquivos] As permissões incluem cartão SD permissões. As permissões não são utilizados para outros fins e proteger sua privacidade diferente de jogos. \n \n Você também pode dar permissão nas configurações de aplicativos de Age of Pirates. \n \n * O nome em [] podem variar ligeiramente dependendo do seu tipo de dispositivo.",
    "Мы просим вас наши разрешения сейв файл обновления в устройство SD-карты, на основе Android политики разрешений. \n \n [Фото, СМИ, доступ к файлам] Право доступ включает SD-карту разрешения. Разрешения не используются для других целей и защитить вашу частную жизнь, кроме игр. \n \n Вы также можете дать разрешение в настройках приложения в Корсары. \n \n * Имя в [] может незначительно отличаться в зависимости от типа вашего устройства.",
    "우리는에 게임 업데이트 파일을 저장하기 위해 당신에게 우리의 권한을 요청할 안드로이드 권한 정책에 따라 SD 카드 장치. \n \n [사진, 미디어, 파일 액세스] 권한 SD 카드를 포함 권한. 권한은 다른 목적으로 사용되지 않습니다 및 게임 이외의 개인 정보를 보호합니다. \n \n 또한 해적의 시대의 응용 프로그램 설정에서 권한을 부여 할 수 있습니다. \n \n * []의 이름은 장치 유형에 따라 약간 다를 수 있습니다.",
    "Vi chiediamo i nostri permessi di salvare file di aggiornamento del gioco il dispositivo della scheda SD, basato su Android politica Autorizzazioni. \n \n [Foto, Media, di accesso File] Permessi includono SD card permessi. Le autorizzazioni non vengono utilizzati per altri scopi e proteggere la vostra privacy diversa da gioco. \n \n Si può anche dare il permesso nelle impostazioni dell'applicazione di Age of Pirates. \n \n * Il nome di [] può variare leggermente a seconda del tipo di dispositivo.",
    "Biz oyun güncelleme dosyasını kaydetmek için size bizim izni isteyecek Android İzinleri Politikası dayalı SD kart cihazı. \n \n [Fotoğraf, Medya, Dosya Erişim] İzinleri SD kart dahil izinleri. izinler başka amaçlar için kullanılmaz ve oyun dışında gizliliğinizi korumak. \n \n Ayrıca Korsanlar Çağı uygulama ayarlarından izin verebilir. \n \n * [] Içinde adı aygıt tipine bağlı olarak biraz değişebilir.",
        "私たちはあなたの中にゲームのアップデートファイルを保存するために私たちの権限を要求しますAndroidの権限ポリシーに基づいて、あなたのSDカードデバイス、。 \n \n [写真、メディア、ファイルアクセス]権限は、SDカードを含めますパーミッション。権限は、他の目的のために使用されていませんそしてゲーム以外のあなたのプライバシーを保護します。 \n \n あなたはまた、海賊の年齢のアプリの設定で許可を与えることができます。 \n \n * []内の名前は、お使いのデバイスの種類に応じて多少異なる場合があります。"};
    private void OnEnable()
    {
        // Without a Text component on this object there is nothing to write, so the method exits
        // before reading the language.
        UnityEngine.UI.Text text = this.GetComponent<UnityEngine.UI.Text>();
        if(text == null)
        {
            return;
        }
        // Application.systemLanguage reports the device's language setting, not a language chosen
        // inside the game.
        UnityEngine.SystemLanguage language = UnityEngine.Application.systemLanguage;
        string localisedText = string.Empty;
        int index = 0;
        // Each case maps one language to its array slot. For example, a device set to Russian
        // gives index 5, so Text[5] or Override[5] is shown.
        switch (language)
        {
            case UnityEngine.SystemLanguage.English:
                index = 0;
                break;
            case UnityEngine.SystemLanguage.French:
                index = 1;
                break;
            case UnityEngine.SystemLanguage.German:
                index = 2;
                break;
            case UnityEngine.SystemLanguage.Spanish:
                index = 3;
                break;
            case UnityEngine.SystemLanguage.Portuguese:
                index = 4;
                break;
            case UnityEngine.SystemLanguage.Russian:
                index = 5;
                break;
            case UnityEngine.SystemLanguage.Korean:
                index = 6;
                break;
            case UnityEngine.SystemLanguage.Italian:
                index = 7;
                break;
            case UnityEngine.SystemLanguage.Turkish:
                index = 8;
                break;
            case UnityEngine.SystemLanguage.Japanese:
                index = 9;
                break;
            // Any other language, including SystemLanguage.Unknown, keeps the starting index 0 and
            // so gets the English entry.
            default:
                break;
        }
        if(OverrideText == true)
        {
            localisedText = Override[index];
        }
        else
        {
            localisedText = Text[index];
        }
        // A null or empty entry leaves the component's existing text in place, so a blank array
        // slot falls back to whatever the label already shows.
        if(!string.IsNullOrEmpty(localisedText))
        {
            text.text = localisedText;
        }
    }
}
