/*
 * Runs the Xbox 360 save and load flow as a polled state machine. CreateStorageRequest records the
 * operation and picks a start state, and each later UpdateStorage call advances the state. The
 * flow goes from device selection, through opening the container, to the save or load step. The
 * device is kept between requests so later requests can skip the selector. The save file is
 * written and read as XML through XmlSerializer, from and into the player's saveData.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;

using GameLibrary;

namespace AvatarHollow_Xbox360Release
{
    public class StorageManagerXBox : StorageManager
    {
        /// <summary>
        /// Kept after a successful selection, so a later request can go straight to opening the
        /// container while the device stays connected.
        /// </summary>
        StorageDevice storageDevice;
        string filename = "AvatarHollow.dat";
        string containerName = "AvatarHollow";
        /// <summary>
        /// One handle serves both the selector and the open-container stage. Only one of these
        /// calls is pending at a time, because each stage waits for completion before moving on.
        /// </summary>
        IAsyncResult asyncResult;
        StorageContainer storageContainer;

        public override void CreateStorageRequest(StorageOperation operation)
        {
            this.operation = operation;

            // If the device is missing or was removed, the request goes back to the selector.
            if (storageDevice != null && storageDevice.IsConnected)
            {
                savingState = SavingState.OpeningContainer;
            }
            else
            {
                savingState = SavingState.ShowStorageDevice;
            }
        }

        /// <summary>
        /// Makes at most one state step per call and must be called repeatedly, typically once per
        /// frame, until the state reaches SavingComplete.
        /// </summary>
        public override void UpdateStorage()
        {
            switch (savingState)
            {
                case SavingState.ShowStorageDevice:
                    
                    // Opening the selector is put off while the Guide is on screen; the state
                    // stays unchanged, so the next update tries again.
                    if (!Guide.IsVisible)
                    {
                        asyncResult = StorageDevice.BeginShowSelector(null, null);
                        savingState = SavingState.ShowingStorageDevice;
                    }
                    break;

                case SavingState.ShowingStorageDevice:
                    
                    // The call is polled for completion instead of using a callback, so the update
                    // loop never blocks.
                    if (asyncResult.IsCompleted)
                    {
                        storageDevice = StorageDevice.EndShowSelector(asyncResult);
                        savingState = SavingState.OpeningContainer;
                    }
                    break;

                case SavingState.OpeningContainer:

                    if (storageDevice == null || !storageDevice.IsConnected)
                    {
                        // cancelled or removed: ask for a device again
                        savingState = SavingState.ShowStorageDevice;
                        return;
                    }

                    asyncResult = storageDevice.BeginOpenContainer(containerName, null, null);

                    savingState = SavingState.OpeningContainerAsync;
                    break;

                case SavingState.OpeningContainerAsync:
                    
                    if (asyncResult.IsCompleted)
                    {
                        storageContainer = storageDevice.EndOpenContainer(asyncResult);
                        savingState = SavingState.StorageSelected;
                    }
                    break;

                case SavingState.StorageSelected:
                    
                    // If no container came back, the flow returns to opening the container.
                    if (storageContainer == null)
                    {
                        savingState = SavingState.OpeningContainer;
                    }
                    else
                    {
                        bool failed = false;
                        try
                        {
                            // A save removes the old file first, so CreateFile always writes a
                            // fresh file.
                            if (operation == StorageOperation.Save)
                            {
                                DeleteExisting();

                                Save();
                            }
                            else if (operation == StorageOperation.Load)
                            {
                                LoadOrCreate();
                            }
                            else
                            {
                                // Any operation other than Save or Load does no file work and just
                                // completes.
                                savingState = SavingState.SavingComplete;
                            }
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.StackTrace);
                            // The exception is only logged. A failed load still ends as complete,
                            // while a failed save sends the flow back to device selection.
                            failed = true;
                        }
                        finally
                        {
                            // Close the container, writing out the file.
                            if (storageContainer != null)
                            {
                                storageContainer.Dispose();
                            }

                            // Set variables to null to signal that we have finished.
                            storageContainer = null;

                            // a failed save is not complete: ask for a device again
                            savingState = failed && operation == StorageOperation.Save ? SavingState.ShowStorageDevice : SavingState.SavingComplete;
                        }
                    }
                    break;
            }
        }

        void DeleteExisting()
        {
            if (storageContainer.FileExists(filename))
            {
                // Delete it
                storageContainer.DeleteFile(filename);
            }
        }

        /// <summary>
        /// SetItemData and SetSkillData run before serializing, so the current item and skill state
        /// is copied into saveData first.
        /// </summary>
        void Save()
        {
            GameLibrary.BaseGameProgram.Instance.player.saveData.SetItemData();
            GameLibrary.BaseGameProgram.Instance.player.saveData.SetSkillData();
            using (Stream stream = storageContainer.CreateFile(filename))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(PlayerSaveData));
                serializer.Serialize(stream, GameLibrary.BaseGameProgram.Instance.player.saveData);
            }

            savingState = SavingState.SavingComplete;
        }

        /// <summary>
        /// Returns the loaded data without assigning it to the player. FileMode.Open throws if the
        /// file is absent.
        /// </summary>
        PlayerSaveData Load()
        {
            PlayerSaveData loadedData = null;
            
            using (Stream stream = storageContainer.OpenFile(filename, FileMode.Open))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(PlayerSaveData));

                loadedData = (PlayerSaveData)serializer.Deserialize(stream);
            }

            savingState = SavingState.SavingComplete;
            // The loaded record is processed with SetItemSlots and SetSkillsFromSaveData after
            // deserialization.
            loadedData.SetItemSlots();
            loadedData.SetSkillsFromSaveData();

            return loadedData;
        }

        /// <summary>
        /// On first run there is no file, so the player gets a basic sword and the current saveData
        /// is written. The method returns without reading anything back.
        /// </summary>
        public override void LoadOrCreate()
        {
            PlayerSaveData loadedData = null;

            if (!storageContainer.FileExists(filename))
            {
                GameLibrary.BaseGameProgram.Instance.player.giveBasicSword();

                using (Stream stream = storageContainer.CreateFile(filename))
                {
                    // Save Data

                    XmlSerializer serializer = new XmlSerializer(typeof(PlayerSaveData));
                    serializer.Serialize(stream, GameLibrary.BaseGameProgram.Instance.player.saveData);
                }
                return;
            }

            using (Stream stream = storageContainer.OpenFile(filename, FileMode.Open))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(PlayerSaveData));

                loadedData = (PlayerSaveData)serializer.Deserialize(stream);

                // The player's saveData is replaced before the setup calls run, so those calls act
                // on the instance the player now holds.
                GameLibrary.BaseGameProgram.Instance.player.saveData = loadedData;
                loadedData.SetItemSlots();
                loadedData.SetSkillsFromSaveData();
            }
        }
    }
}
