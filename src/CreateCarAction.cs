/*
 * Spawns a player car from a named resource at a given pose and equips it with livery texture,
 * team, name tag, number plates, flag, info board and helper components. Live cars keep a
 * PhotonView carrying ViewId; replay cars lose it and have their NetworkRigidbody script disabled.
 * The car is added to session.cars with sessionId = CarId, the key CarStateAction uses to find it.
 * CachedApply reuses CreatedCar by cloning it, so a replay can rebuild cars without reloading the
 * prefab.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class CreateCarAction : GameAction
{
    public PhotonPlayer Owner;

    public int CarId;

    public bool Mine;

    /// <summary>
    /// The strings start empty because BinaryWriter.Write(string) throws on null and GetMemSize
    /// reads every Length.
    /// </summary>
    public string Name = string.Empty;

    public string PrefabName = string.Empty;

    public Vector3 Position = default(Vector3);

    public Quaternion Rotation = default(Quaternion);

    public string Country = string.Empty;

    public string Plate_Area = string.Empty;

    public string Plate_Code = string.Empty;

    public string Plate_Number = string.Empty;

    public string Flag_Texture = string.Empty;

    public string SelectedCar = string.Empty;

    public string PlayerImage = string.Empty;

    public string Customization = string.Empty;

    /// <summary>
    /// ViewId and Owner are not part of Write or Read, so a deserialized action keeps ViewId 0 and
    /// Owner null.
    /// </summary>
    public int ViewId;

    /// <summary>
    /// Set by Apply and used by CachedApply as the source for clones.
    /// </summary>
    public GameObject CreatedCar = null;

    public NetworkRigidbody CreatedCarRigid = null;

    public CreateCarAction()
    {
        this.TypeId = 5;
    }

    /// <summary>
    /// BinaryWriter writes the strings length-prefixed. Read must consume the fields in exactly
    /// this order.
    /// </summary>
    public override void Write(BinaryWriter w)
    {
        base.Write(w);
        w.Write(this.CarId);
        w.Write(this.Mine);
        w.Write(this.Name);
        w.Write(this.PrefabName);
        w.Write(this.Position.x);
        w.Write(this.Position.y);
        w.Write(this.Position.z);
        w.Write(this.Rotation.x);
        w.Write(this.Rotation.y);
        w.Write(this.Rotation.z);
        w.Write(this.Rotation.w);
        w.Write(this.Country);
        w.Write(this.Plate_Area);
        w.Write(this.Plate_Code);
        w.Write(this.Plate_Number);
        w.Write(this.Flag_Texture);
        w.Write(this.SelectedCar);
        w.Write(this.PlayerImage);
        w.Write(this.Customization);
    }

    public override void Read(BinaryReader r)
    {
        base.Read(r);
        this.CarId = r.ReadInt32();
        this.Mine = r.ReadBoolean();
        this.Name = r.ReadString();
        this.PrefabName = r.ReadString();
        this.Position.x = r.ReadSingle();
        this.Position.y = r.ReadSingle();
        this.Position.z = r.ReadSingle();
        this.Rotation.x = r.ReadSingle();
        this.Rotation.y = r.ReadSingle();
        this.Rotation.z = r.ReadSingle();
        this.Rotation.w = r.ReadSingle();
        this.Country = r.ReadString();
        this.Plate_Area = r.ReadString();
        this.Plate_Code = r.ReadString();
        this.Plate_Number = r.ReadString();
        this.Flag_Texture = r.ReadString();
        this.SelectedCar = r.ReadString();
        this.PlayerImage = r.ReadString();
        this.Customization = r.ReadString();
    }

    internal static string defaultCar = "Dodge_Challenger";

    public override int GetMemSize()
    {
        // Size estimate: 46 fixed bytes plus 2 per character of each string. With all strings
        // empty the result is 46, and a Name of "Ann" adds 6.
        return 10 + this.Name.Length * 2 + this.PrefabName.Length * 2 + 12 + 16 + this.Country.Length * 2 + 4 + 4 + this.Plate_Area.Length * 2 + this.Plate_Code.Length * 2 + this.Plate_Number.Length * 2 + this.Flag_Texture.Length * 2 + this.SelectedCar.Length * 2 + this.PlayerImage.Length * 2 + this.Customization.Length * 2;
    }

    /// <summary>
    /// Logs a subset of the fields; the plate values are left out.
    /// </summary>
    public override void Dump()
    {
        Debug.Log(string.Concat(new object[]
        {
            "CreateCarAction CarId : ",
            this.CarId,
            ", Mine : ",
            this.Mine,
            ", Name : ",
            this.Name,
            ", PrefabName :",
            this.PrefabName,
            ", Position : ",
            this.Position,
            ", Country : ",
            this.Country,
            ", Flag_Texture : ",
            this.Flag_Texture,
            ", PlayerImage : ",
            this.PlayerImage,
            ", SelectedCar : ",
            this.SelectedCar,
            ", Customization : ",
            this.Customization
        }));
    }

    public override IEnumerator Apply(GameSession session)
    {
        // Loads the prefab asynchronously; the coroutine resumes only when the request completes.
        ResourceRequest req = Resources.LoadAsync(this.PrefabName, typeof(GameObject));
        yield return req;

        GameObject prefab = req.asset as GameObject;
        // If the prefab is missing, nothing is spawned or added to session.cars, and CreatedCar
        // stays null.
        if (prefab == null)
        {
            Debug.LogError("Can not load " + this.PrefabName);
            yield break;
        }
        else
        {
            // The asset's view is changed before Instantiate so the clone inherits the change; in
            // replay it is restored below.
            PhotonView view = prefab.GetPhotonView();
            if (view != null)
            {
                if (session.IsReplay)
                {
                    view.enableRegister = false;
                }
                else
                {
                    view.viewID = this.ViewId;
                }
            }
            GameObject go = UnityEngine.Object.Instantiate(prefab, this.Position, this.Rotation) as GameObject;
            TextureProjector tp = go.GetComponent<TextureProjector>();
            float resFactor = 1f;
            // Texture resolution factor is 1 on quality 99 and up, otherwise 0.5. Other players'
            // cars get half again, giving 0.5 or 0.25.
            if (QualityManager.DeviceQuality < 99)
            {
                resFactor = 0.5f;
            }
            if (tp != null)
            {
                if (this.Mine)
                {
                    tp.Set(this.Customization, resFactor);
                }
                else
                {
                    tp.Set(this.Customization, resFactor * 0.5f);
                }
                tp.ReleaseOld();
            }
            if (session.IsReplay)
            {
                TextureProjector _tp = go.GetComponent<TextureProjector>();
                if (_tp != null)
                {
                    // Replay cars keep their projected texture when they are destroyed.
                    _tp.releaseOnDestroy = false;
                }
            }
            NetworkRigidbody rigid = go.GetComponent<NetworkRigidbody>();
            this.CreatedCarRigid = rigid;
            PhotonView photonView = go.GetPhotonView();
            // Only the exact strings Red and Blue set a team. Any other flag leaves footballTeam
            // as the prefab has it.
            if (this.Flag_Texture == "Red")
            {
                rigid.footballTeam = FootballTeam.Red;
            }
            else if (this.Flag_Texture == "Blue")
            {
                rigid.footballTeam = FootballTeam.Blue;
            }
            if (!this.Mine)
            {
                // Name tags are shown only over other players' cars.
                rigid.ShowName(this.Owner, this.Flag_Texture);
            }
            if (session.IsReplay)
            {
                if (view)
                {
                    view.enableRegister = true;
                }
                if (photonView)
                {
                    photonView.viewID = -1;
                    UnityEngine.Object.DestroyImmediate(photonView);
                }
                rigid.enabled = false;
            }
            else if (photonView)
            {
                photonView.viewID = this.ViewId;
            }
            go.AddComponent<FlameCreator>();
            session.cars.Add(rigid);
            // sessionId is the lookup key for CarStateAction. A duplicate CarId sends snapshots to
            // the first car added with that id.
            rigid.sessionId = this.CarId;
            if (this.Owner != null)
            {
                rigid.owner = this.Owner;
            }
            rigid.IsMine = this.Mine;
            UIPanel p = rigid.transform.GetComponent<UIPanel>();
            if (p)
            {
                UnityEngine.Object.Destroy(p);
            }
            Transform coneTransform = rigid.transform.FindChild("cone");
            if (coneTransform != null)
            {
                coneTransform.gameObject.layer = LayerMask.NameToLayer("miniMap");
                // The colour is set on a fresh copy of the cone's material.
                coneTransform.renderer.material = new Material(coneTransform.renderer.material);
                coneTransform.renderer.material.color = Color.red;
            }
            rigid.name = this.Name;
            rigid.country = this.Country;
            // The plates prefab singleton is cached on the session the first time it is needed. If
            // it is still missing, plates are skipped.
            if (session.npp == null)
            {
                session.npp = NumbersPlatesPrefabs.Instance;
            }
            if (session.npp)
            {
                session.npp.LinkToCar(go, this.Plate_Area, this.Plate_Code, this.Plate_Number);
            }
            rigid.createRacer(0);
            // Waits for the flag coroutine to finish before the info board and ownership wiring
            // below run.
            yield return session.StartCoroutine(rigid.SetFlagTo(this.Flag_Texture));

            SetTextureFromPlayerPref[] bodyTextures = go.GetComponentsInChildren<SetTextureFromPlayerPref>();
            Transform infoBoard = rigid.transform.FindChild("InfoBoard");
            if (infoBoard != null)
            {
                // DontRequireReceiver keeps these calls silent when no component handles them.
                infoBoard.gameObject.SendMessage("SetCarName", this.SelectedCar, SendMessageOptions.DontRequireReceiver);
                infoBoard.gameObject.SendMessage("SetDriverName", this.Name, SendMessageOptions.DontRequireReceiver);
                infoBoard.gameObject.SendMessage("SetImageName", this.PlayerImage, SendMessageOptions.DontRequireReceiver);
            }
            if (this.Mine)
            {
                AmplifyMotionEffectBase.TryRegister(go, true, true);
            }
            this.CreatedCar = go;
            if (this.Mine)
            {
                session.PlayerCar = go;
                CarInterior carInterior = go.GetComponent<CarInterior>();
                if (carInterior != null && carInterior.coneDir != null)
                {
                    // Points the own car's cone at session.myBall. The own ball must therefore
                    // exist before this runs whenever CarInterior has a coneDir.
                    carInterior.coneDir.target = session.myBall.GetComponent<Transform>();
                }
            }
            // GravityPull is added only if the prefab does not already have one, avoiding a
            // duplicate.
            if (go.GetComponent<GravityPull>() == null)
            {
                go.AddComponent<GravityPull>();
            }
            yield break;
        }
    }

    public override IEnumerator CachedApply(GameSession session)
    {
        // On the first call, the full Apply runs and the car is then hidden. CreatedCarRigid comes
        // from that Apply.
        if (this.CreatedCar == null)
        {
            yield return session.StartCoroutine(Apply(session));
            this.CreatedCarRigid.setVisible(false);
        }
        else
        {
            PhotonView photonView = CreatedCar.GetPhotonView();
            if (photonView != null)
            {
                // Registration is switched off on the cached car's view before cloning.
                photonView.enableRegister = false;
            }
            GameObject carObj = UnityEngine.Object.Instantiate(CreatedCar) as GameObject;
            NetworkRigidbody rigid = carObj.GetComponent<NetworkRigidbody>();
            PhotonView photonView2 = rigid.photonView;
            if (photonView2)
            {
                // The clone's view id is cleared to -1 and the view is removed, as in replay
                // Apply.
                rigid.photonView.viewID = -1;
                UnityEngine.Object.DestroyImmediate(photonView2);
            }
            // The clone is shown for setup and hidden again at the end. In replay, CarStateAction
            // makes it visible once it animates a snapshot.
            rigid.setVisible(true);
            rigid.ResetInput();
            rigid.sessionId = this.CarId;
            rigid.enabled = false;
            rigid.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.None;
            if (this.Mine)
            {
                // The own car's clone is stored as session.playerCar and its rigid as
                // session.rigidPlayer.
                session.playerCar = carObj;
                session.rigidPlayer = rigid;
            }
            TextureProjector p = carObj.GetComponent<TextureProjector>();
            if (p != null)
            {
                p.releaseOnDestroy = false;
            }
            session.cars.Add(rigid);
            rigid.setVisible(false);
            yield break;
        }
    }
}
