/*
 * Shows the hand-over message for the current multiplayer player. It polls
 * Globals.currentPlayerNumber each frame and rebuilds the text only when the number changes. The
 * player's name is tinted with a TextMeshPro color tag that ColorToHexa builds from that player's
 * color.
 */
using UnityEngine;
using TMPro;

public class RefreshMultiplayerInstructions : MonoBehaviour {

    public TextMeshPro _message;
    private int _lastPlayerNumber = 0;
    public Color[] _playerColors = new Color[10];

    //singleton
    public static RefreshMultiplayerInstructions instance { get; private set; }

    void Awake()
    {
        //Singleton
        if (instance != null)
        {
            DestroyImmediate(this);
            return;
        }
        instance = this;
    }

    // Update is called once per frame
    void Update () {
        int number = Globals.currentPlayerNumber;
        // Zero means no player yet; numbers 1 to 10 pick color index number minus 1.
        if (number == 0) { return; }
        if (number != _lastPlayerNumber) {        
            Color col = _playerColors[number - 1];            
            string text = "Pass the headset to\n<" + ColorToHexa(col) + ">Player " + number + "</color>\nReady?";
            _message.text = text;
            _lastPlayerNumber = number;
        }
    }

    //received in 0.0 to 1.0 -- return in Hexa
    string ColorToHexa (Color col_)
    {
        string hexaTab = "0123456789abcdef";
        char[] arrayHexaTab = hexaTab.ToCharArray();
        
        string finalString = "#";

        int intComponent = 0;

        intComponent = (int)Mathf.Floor(col_.r*255.0f);
        // Each channel is floored into 0 to 255 and split into two hex digits. 0.5 gives 127,
        // written 7f; 1.0 gives ff. Alpha is not written.
        finalString += string.Concat(arrayHexaTab[intComponent / 16], arrayHexaTab[intComponent % 16]);

        intComponent = (int)Mathf.Floor(col_.g * 255.0f);
        finalString += string.Concat(arrayHexaTab[intComponent / 16], arrayHexaTab[intComponent % 16]);

        intComponent = (int)Mathf.Floor(col_.b * 255.0f);
        finalString += string.Concat(arrayHexaTab[intComponent / 16], arrayHexaTab[intComponent % 16]);

        return finalString;

    }
}
