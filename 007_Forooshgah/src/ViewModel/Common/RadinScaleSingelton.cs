/*
 * Drives a Radin scale either over the network through an Arvin.Net Workstation or over a serial
 * port at 19200 baud, through one shared instance. The network path loads or takes an address,
 * disposes any workstation that is not ready and starts a new one. It then waits for the status
 * event, which saves the settings and starts invoice reading, and receipt lines become
 * KalaSelected events on the UI dispatcher. The serial path opens the port and raises
 * WeightReceived for each positive integer weight it parses. SendKalasToScale pauses invoice
 * reading while it uploads products.
 */
using Arvin.Model;
using Arvin.Net;
using Mercury.Framework;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.IO.Ports;
using System.Collections.Generic;
using Forooshgah.UIModel;
using Forooshgah.Helper;

namespace Forooshgah.ViewModel.Common
{
  public class RadinScaleSingelton
  {
    /// <summary>
    /// Cleared at each network connect attempt and set when the workstation first reports ready. It
    /// keeps the status handler from repeating the message and save.
    /// </summary>
    public static bool radinConnected = false;

    private RadinScaleSetting CurrentRadinScaleSettings;
    string IP;
    int Port;
    bool IsMKII;
    public Arvin.Net.Workstation radinScale;
    string ComPort;
    public SerialPort serialPort;
    public event Action<Kala,decimal> KalaSelected = delegate { };
    public event Action<int> WeightReceived = delegate { };
    private static RadinScaleSingelton instance;
    public static RadinScaleSingelton GetInstance
    {
      get
      {
        if (instance is null)
        {
          instance = new RadinScaleSingelton();
        }
        return instance;
      }

    }
    public RadinScaleSingelton()
    {
    }

    /// <summary>
    /// Does nothing unless the saved settings select Network. A workstation that is already ready
    /// is kept and the method returns; one that is not ready is disposed and replaced.
    /// </summary>
    public void WifiConnect()
    {
      using (var session = new SessionHandler())
      {
        CurrentRadinScaleSettings = session.Session.GetUserSettings<RadinScaleSetting>();
      }

      if (CurrentRadinScaleSettings.Network)
      {
        IP = CurrentRadinScaleSettings.ServerIP;
        Port = CurrentRadinScaleSettings.PortNumber;
        IsMKII = CurrentRadinScaleSettings.IsMKII;


        radinConnected = false;
        if (radinScale is not null)
        {
          if (!radinScale.IsReady)
          {
            NetworkSettings.IsRunning = false;
            radinScale.Dispose();
          }
          else
          {
            return;
          }

        }
        try
        {
          radinScale = new Workstation();

          // The Start result is not acted on. The link is confirmed only when
          // WorkstationStatusChanged reports ready, and any exception is swallowed by the empty
          // catch.
          CommandResult _result = radinScale.Start(IP, Port, false);

          radinScale.InvoiceReceived += M_obWorkstation_InvoiceReceived;
          radinScale.WorkstationStatusChanged += M_obWorkstation_WorkstationStatusChanged;


          if (_result is CommandResult.OK)
          {
            if (radinScale.IsReady)
            {

            }
          }
        }
        catch
        {
        }

      }

    }

    /// <summary>
    /// Works like the parameterless overload but takes the address directly. It skips loading
    /// settings and the Network check and leaves IsMKII as it was. Exceptions from Start are not
    /// caught here, and the later save needs settings already loaded by an earlier connect.
    /// </summary>
    public void WifiConnect(string ip,int port)
    {
        IP = ip;
        Port = port;

      radinConnected = false;
      if (radinScale is not null)
      {
        if (!radinScale.IsReady)
        {
          NetworkSettings.IsRunning = false;
          radinScale.Dispose();
        }
        else
        {
          return;
        }

      }

      radinScale = new Workstation();

      CommandResult _result = radinScale.Start(IP, Port, false);

      radinScale.InvoiceReceived += M_obWorkstation_InvoiceReceived;
      radinScale.WorkstationStatusChanged += M_obWorkstation_WorkstationStatusChanged;


      if (_result is CommandResult.OK)
      {
        if (radinScale.IsReady)
        {

        }
      }
    }

    private void M_obWorkstation_WorkstationStatusChanged(Workstation ws, WorkstationStatus status)
    {
      // Acts only on the first ready report after a connect attempt, because the flag blocks
      // repeats until a WifiConnect call clears it.
      if (ws.IsReady  && (radinConnected is false))
      {
        Application.Current.Dispatcher.Invoke((Action)(() =>
        {
          PersianRadWindow.Message("ارتباط با ترازوی رادین برقرار شد");
          SaveRadinSettingNetwork();
        }));
        // Invoice reading begins only once the link is ready; SendKalasToScale stops it and starts
        // it again.
        radinScale.StartReadingInvoice();
        radinConnected = true;
      }
    }

    /// <summary>
    /// Disposes any previous port, then opens the named one. Settings are saved only when the open
    /// succeeds, which needs settings loaded by an earlier connect. A failed open just disposes the
    /// new port.
    /// </summary>
    public void SerialConnect(string comPort)
    {
      disposeSerial();
      ComPort = comPort;
      serialPort = new SerialPort(comPort, 19200);
      serialPort.DataReceived += serialDataReceived;
      try
      {
        serialPort.Open();
        if (serialPort.IsOpen)
        {
          PersianRadWindow.Message("ارتباط با ترازوی رادین برقرار شد");
          SaveRadinSettingSerial();
        }
      }
      catch (Exception)
      {
        serialPort.Dispose();
      }
    }

    public void SerialConnect()
    {
      using (var session = new SessionHandler())
      {
        CurrentRadinScaleSettings = session.Session.GetUserSettings<RadinScaleSetting>();
      }
      // An open port is kept as it is; the settings are still reloaded before this check.
      if (serialPort != null && serialPort.IsOpen)
      {
        return;
      }
      ComPort = CurrentRadinScaleSettings.ComPort;
      serialPort = new SerialPort(ComPort, 19200);
      serialPort.DataReceived += serialDataReceived;
      try
      {
        serialPort.Open();
      }
      catch (Exception)
      {
        if(serialPort!=null)
          serialPort.Dispose();
      }
    }

    private void serialDataReceived(object sender, SerialDataReceivedEventArgs e)
    {
      try
      {
        // Runs on the serial port's worker thread and takes the first whitespace-separated token
        // of the buffered text. For example, "  1250 g" trims to "1250 g", splits to "1250" and
        // raises WeightReceived(1250). Zero, negative or unparsable text raises nothing, since the
        // catch swallows parse errors.
        string weight = serialPort.ReadExisting().TrimStart().Split()[0];

        int IntWeight = int.Parse(weight);
        if (IntWeight > 0)
          WeightReceived(IntWeight);
      }
      catch
      {

      }

    }

    /// <summary>
    /// Disposes the port but does not null the field, so serialPort still refers to the closed
    /// port.
    /// </summary>
    public void disposeSerial()
    {
      if (serialPort != null)
        serialPort.Dispose();
    }

    /// <summary>Drops the network and serial links, as at exit.</summary>
    public void Disconnect()
    {
      if (radinScale != null)
      {
        NetworkSettings.IsRunning = false;
        radinScale.Dispose();
      }
      disposeSerial();
    }

    /// <summary>
    /// Needs CurrentRadinScaleSettings loaded by an earlier connect. It copies the address and the
    /// IsMKII flag, reports a validation failure, and saves anyway.
    /// </summary>
    public void SaveRadinSettingNetwork()
    {
      CurrentRadinScaleSettings.Network = true;
      CurrentRadinScaleSettings.ServerIP = IP;
      CurrentRadinScaleSettings.PortNumber = Port;
      CurrentRadinScaleSettings.IsMKII = IsMKII;
      CurrentRadinScaleSettings.Validate();
      if (!CurrentRadinScaleSettings.IsValid)
        PersianRadWindow.SaveError(CurrentRadinScaleSettings);

      using (var session = new SessionHandler())
      {
        session.Session.SaveUserSettings(CurrentRadinScaleSettings);
        session.Session.Flush();
      }
    }

    /// <summary>
    /// Switches the saved mode to serial with the current port name; it saves even when validation
    /// fails.
    /// </summary>
    public void SaveRadinSettingSerial()
    {
      CurrentRadinScaleSettings.Network = false;
      CurrentRadinScaleSettings.ComPort = ComPort;
      CurrentRadinScaleSettings.Validate();
      if (!CurrentRadinScaleSettings.IsValid)
        PersianRadWindow.SaveError(CurrentRadinScaleSettings);

      using (var session = new SessionHandler())
      {
        session.Session.SaveUserSettings(CurrentRadinScaleSettings);
        session.Session.Flush();
      }
    }
    void M_obWorkstation_InvoiceReceived(Arvin.Net.Workstation ws, netReceiptHeader header, IList<netReceiptDetail> receiptDetail, int lastReceiptNo)
    {
      Application.Current.Dispatcher.Invoke((Action)(() =>
      {
        foreach (var item in receiptDetail)
        {
          // Matches receipt lines by product ID and passes the weight or quantity to KalaSelected
          // on the UI thread.
          var Kala = ForooshgahContext.Kala.FirstOrDefault(kala => kala.ID == item.Product_id);
          if (Kala != null)
            KalaSelected(Kala,item.Weight_quantity);
        }
      }));
    }

    /// <summary>
    /// Needs a started workstation. Reading is restarted both at the first failed send and at the
    /// end, so a failure leaves the earlier products uploaded and reading resumed.
    /// </summary>
    public bool SendKalasToScale(ObservableCollection<Kala> SelectedKalas)
    {
      radinScale.StopReadingInvoice();
      foreach (var kala in SelectedKalas)
      {
        var obPlu = new netPLU()
        {
          name = kala.Onvan,
          price = (int)kala.GheymatForoosh,
          attrib = (byte)78,
          barcode = kala.Barcode,
          change_price = true,
          prod_id = kala.ID,
          plu_index = kala.ShomarehHafezehTarazo - 1,
          unit = (byte)65
        };

        // memory keeps the one-based slot, while plu_index above is zero-based: slot 5 gives
        // plu_index 4 and memory 5.
        obPlu.memory = kala.ShomarehHafezehTarazo;

        if (radinScale.SendPLUSingle(obPlu) != Arvin.Net.CommandResult.OK)
        {
          radinScale.StartReadingInvoice();
          return false;
        }
        else
                    System.Threading.Thread.Sleep(400);
      }
      radinScale.StartReadingInvoice();
      return true;
    }
  }
}
