/*
 * Letter cube for the toy store that shows the SVG for its letter and checks whole stacks of cubes
 * for recognized words. Each time a cube is attached to an area or has an item detached from one
 * of its own areas, CheckForFamousName finds the top of the stack through Parent, reads letters
 * downward through each cube's first saveable area, and, if the string matches the list in IsName,
 * makes every active animal happy and plays a sound. The letter is saved and restored through
 * LetterBoxSaveData, and its picture comes from LetterBoxManager by the letter's enum index.
 */
using SVGImporter;
using UnityEngine;

namespace DRATEREX.Town
{
    using Core;

    namespace Mall
    {
        public class ToyStoreLetterCube : ItemDraggable
        {
            /// <summary>
            /// Values run from A at 0 to Z at 25; these integers are saved and used as indexes into
            /// LetterBoxManager's SVG array.
            /// </summary>
            public enum LetterID
            {
                A,
                B,
                C,
                D,
                E,
                F,
                G,
                H,
                I,
                J,
                K,
                L,
                M,
                N,
                O,
                P,
                Q,
                R,
                S,
                T,
                U,
                V,
                W,
                X,
                Y,
                Z
            }

            [SerializeField] private SVGRenderer svgRenderer;

            public string word;
            
            [SerializeField] private LetterID letter;

            public LetterID Letter => letter;

            public override void OnAttachedToArea(ActionArea area)
            {
                base.OnAttachedToArea(area);
                CheckForFamousName();
            }

            protected override void OnItemDetachedFromOwnedArea(ActionAreaAttach area, ItemDraggable item)
            {
                base.OnItemDetachedFromOwnedArea(area, item);
                CheckForFamousName();
            }

            public override void ApplySaveData(SaveData data)
            {
                base.ApplySaveData(data);
                LetterBoxSaveData saveData = data as LetterBoxSaveData;
                // The as cast gives null for other save types, so data must be a
                // LetterBoxSaveData; the stored integer becomes the letter and picks its SVG.
                letter = (LetterID) saveData.letterID;
                svgRenderer.vectorGraphics = LetterBoxManager.GetVisual(saveData.letterID);
            }

            public override SaveData GetSaveData()
            {
                LetterBoxSaveData saveData = new LetterBoxSaveData((ItemSaveData) base.GetSaveData());
                saveData.letterID = (int) letter;
                return saveData;
            }

            public override void Initialize()
            {
                base.Initialize();
                // Shows the letter set in the inspector until save data replaces it.
                svgRenderer.vectorGraphics = LetterBoxManager.GetVisual((int)letter);
            }

            private void CheckForFamousName()
            {
                // get top
                ToyStoreLetterCube top = this;
                ToyStoreLetterCube cube = this;
                
                // Climbs while the parent is also a letter cube; the last cube reached is the top.
                while (cube != null)
                {
                    top = cube;
                    cube = top.Parent as ToyStoreLetterCube;
                }
                string combo = string.Empty;
                
                // now start the check from top
                cube = top;
                while (cube != null)
                {
                    // Appending the enum adds its name, one capital letter per cube.
                    combo += cube.Letter;
                    // Each cube needs at least one saveable area; the first object in it is the
                    // cube below, and anything that isn't a letter cube ends the word. A stack
                    // with T on top, then O, then Y gives "TOY".
                    var itemsBelow = cube.GetSaveableAreas()[0].PossessedObjects;
                    if (itemsBelow != null && itemsBelow.Count > 0)
                    {
                        cube = itemsBelow[0] as ToyStoreLetterCube;
                    }
                    else
                    {
                        cube = null;
                    }
                }

                if (IsName(combo))
                {
                    Debug.Log("FAME!!!");
                    // Every active item that is an Animal gets a happy face, with 2.0f passed as
                    // the second argument.
                    var animalList = LocalSceneManager.Instance.ActiveItems.FindAll((item) => item is Animal);
                    foreach (Animal animal in animalList)
                    {
                        animal.AnimalVisual.SetFace(AnimalFaceType.Happy, 2.0f);
                    }
                    ItemSoundManager.Instance.PlayCustomItemSound("Fame", transform, true);
                }
            }

            private bool IsName(string combo)
            {
                // Each word is accepted spelled forwards or reversed, so a stack read bottom to
                // top also matches, and a palindrome is listed once. Any other string, including a
                // single letter, returns false.
                switch (combo)
                {
                    case "ORVEL":
                    case "LEVRO":
                        return true;
                    case "TAVEN":
                    case "NEVAT":
                        return true;
                    case "CORWIN":
                    case "NIWROC":
                        return true;
                    case "BRAM":
                    case "MARB":
                        return true;
                    case "PELL":
                    case "LLEP":
                        return true;
                    case "ILI":
                        return true;
                    case "FERN":
                    case "NREF":
                        return true;
                    case "KIRA":
                    case "ARIK":
                        return true;
                    case "TAM":
                    case "MAT":
                        return true;
                    case "EDWIN":
                    case "NIWDE":
                        return true;
                    case "RUDO":
                    case "ODUR":
                        return true;
                    case "PIA":
                    case "AIP":
                        return true;
                    case "MIRA":
                    case "ARIM":
                        return true;
                    case "EDWINA":
                    case "ANIWDE":
                        return true;
                    case "QUAN":
                    case "NAUQ":
                        return true;
                    case "BEO":
                    case "OEB":
                        return true;
                    case "TILDA":
                    case "ADLIT":
                        return true;
                    case "YORI":
                    case "IROY":
                        return true;
                    case "NOLAN":
                    case "NALON":
                        return true;
                    case "TOVA":
                    case "AVOT":
                        return true;
                    case "WREN":
                    case "NERW":
                        return true;
                    case "OSKAR":
                    case "RAKSO":
                        return true;
                    case "FRIEND":
                    case "DNEIRF":
                        return true;
                    case "FRIENDS":
                    case "SDNEIRF":
                        return true;
                }
                return false;
            }
        }
    }
}
