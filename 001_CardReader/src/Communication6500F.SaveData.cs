/*
 * Moves records and photos read from the connected device into the SQL Server database and the
 * photo folder, and drives the serial exchange with the device. The photo savers walk each
 * record's photo names and skip names already in Photos. Each new image is fetched through xdd,
 * rotated, saved as a BMP file and given a Photos row tied to the Origin row that matches the
 * record's time, card and patrol card. SaveZ62Data first writes the new records into Origin and
 * OriginData so that this lookup can find them, then stores the photos and the files without a
 * record, and can clear the device. WritePort sends a command and arms the busy and timeout
 * timers, and tLoop_Tick gathers the reply bytes in DataBuff until IsPackage yields a whole
 * package for DoResponse.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Windows.Threading;

namespace CardReader
{
	/// <summary>
	///     Summary description for Communication.
	/// </summary>
	public partial class Communication6500F : Form
	{
		/// <summary>
		/// Every value is bound as text: null becomes an empty string and anything else becomes its
		/// ToString. DateTime values must therefore be formatted before being passed, as the
		/// callers do with UserInfo.DBDateTimeFormat.
		/// </summary>
		private static void AddTextParameter(SqlCommand cmd, string name, object value)
		{
			cmd.Parameters.AddWithValue(name, value == null ? "" : value.ToString());
		}

		/// <summary>
		/// Works only when the device type is one of the two codes checked below and the
		/// save-photos box is ticked. If an image cannot be decoded or written, it shows a message
		/// box and returns at once.
		/// </summary>
		private void SavePicture10105()
		{
			byte[] imgData;
			string SourceName = "";

			var PhotoFolder = GetPhotoFolder() + @"\";
			// The file prefix is the photo folder, then label7's text, then the device ID as eight
			// upper-case hex digits. For device ID 255 and photo name P1 the file is the folder,
			// label7's text and 000000FFP1.bmp.
			var FilePath = PhotoFolder + label7.Text + _DeviceID.ToString("X8");

			#region 存储图片

			if (_DeviceType == 0x10402 ||
				_DeviceType == 0x10401)
			{
				{
					if (ckbSavePhotos.Checked)
					{
						label18.Text = cStr.GetStr(mName, "SavePicture", "Saving photos, please wait...");
						Application.DoEvents();
						// The bar moves one step per photo name, so PicFileCount must be at least
						// the total number of photo names across all records, or setting Value
						// past Maximum throws.
						progressBar3.Maximum = PicFileCount;
						progressBar3.Value = 0;

						Bitmap png;
						// A second connection with the same connection string runs the Origin
						// lookup while cmd works on cnn. It is opened only when the first image
						// has been saved.
						SqlConnection cnx2 = new SqlConnection {ConnectionString = cnn.ConnectionString};
						try
						{
							var cmd = new SqlCommand {Connection = cnn};
							try
							{
								for (var i = 0; i < Records10105.Count; i++)
								{
									for (var j = 0; j < Records10105[i].Photos.Count; j++)
									{
										progressBar3.Value = progressBar3.Value + 1;
										// A photo name already stored for this device and route is
										// skipped, so running the save again adds no duplicate
										// rows or files.
										cmd.CommandText = "SELECT * FROM Photos WHERE SourceName=@SourceName AND DeviceID=" +
																		_DeviceID + " AND RouteID=" + _RouteID;
										cmd.Parameters.Clear();
										AddTextParameter(cmd, "@SourceName", Records10105[i].Photos[j]);
										var reader1 = cmd.ExecuteReader();
										try
										{
											if (!reader1.Read())
											{
												// The reader is closed before cmd is reused for the
												// INSERT below, because cnn can have only one open
												// reader by default.
												reader1.Close();
												//Try Save the photos
												imgData = xdd.GetRelatedFile(vdevice, Records10105[i].CardID, Records10105[i].Photos[j]);
												// Missing or empty image data leaves the photo
												// without a file or row. Since no Photos row is
												// written, the name is tried again on the next run.
												if (imgData != null && imgData.Length > 0)
												{
													SourceName = FilePath + Records10105[i].Photos[j] + ".bmp";
													try
													{
														var ms = new MemoryStream(imgData);
														png = new Bitmap(ms);
														png.RotateFlip(RotateFlipType.Rotate270FlipNone); //Rotate CCW 90
														png.Save(SourceName);
													}
													catch (Exception ex)
													{
														// A failure on one image ends the whole save. Photos
														// handled earlier keep their files and rows, and
														// later ones are not attempted. The finally blocks
														// still dispose cmd and cnx2.
														cnx2.Close();
														cnx2.Dispose();
														MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
														return;
													}

													if (cnx2.State != ConnectionState.Open)
														cnx2.Open();

													var OriginID = "";
													var cmd2 = new SqlCommand {Connection = cnx2};
													try
													{
														// The Origin row is matched on time, card, patrol
														// card, route and device, so the record must already
														// be in Origin with the time in the same
														// DBDateTimeFormat text.
														cmd2.CommandText =
															"SELECT OriginID FROM Origin WHERE Time=@Time AND CardID=@CardID AND PatrolMan=@PatrolMan" +
															" AND RouteID=" + _RouteID + " AND MeterID=" + _DeviceID;
														AddTextParameter(cmd2, "@Time", Records10105[i].CheckTime.ToString(UserInfo.DBDateTimeFormat));
														AddTextParameter(cmd2, "@CardID", Records10105[i].CardID);
														AddTextParameter(cmd2, "@PatrolMan", Records10105[i].UserCard);
														var reader3 = cmd2.ExecuteReader();
														try
														{
															if (reader3.Read())
															{
																OriginID = reader3[0].ToString();
															}
														}
														finally
														{
															reader3?.Dispose();
														}
													}
													finally
													{
														cmd2.Dispose();
													}
													// If no Origin row matches, the BMP file stays on
													// disk but no Photos row is added, so the photo is
													// fetched and written again on a later run.
													if (OriginID.Length > 0)
													{
														// DeviceID and RouteID are written into the SQL text
														// as numbers. All other columns go in as text
														// parameters.
														cmd.CommandText =
															string.Format(
																"INSERT INTO Photos (OriginID, SpotCard, UserCard, CameraTime, SourceName, FileName, DeviceID, RouteID) " +
																"VALUES (@OriginID, @SpotCard, @UserCard, @CameraTime, @SourceName, @FileName, {0}, {1})", _DeviceID, _RouteID);
														cmd.Parameters.Clear();
														AddTextParameter(cmd, "@OriginID", OriginID);
														AddTextParameter(cmd, "@SpotCard", Records10105[i].CardID);
														AddTextParameter(cmd, "@UserCard", Records10105[i].UserCard);
														AddTextParameter(cmd, "@CameraTime", Records10105[i].CheckTime.ToString(UserInfo.DBDateTimeFormat));
														AddTextParameter(cmd, "@SourceName", Records10105[i].Photos[j]);
														AddTextParameter(cmd, "@FileName", SourceName);
														cmd.ExecuteNonQuery();
													}
												}
											}
										}
										finally
										{
											reader1?.Dispose();
										}

										// Pumping messages after each photo keeps the form
										// responsive and lets the progress bar repaint during the
										// long loop.
										Application.DoEvents();
									}
								}
							}
							finally
							{
								cmd.Dispose();
							}
						}
						finally
						{
							cnx2.Dispose();
						}
					}
				}
			}

			#endregion 存储图片
		}

		/// <summary>
		/// Same per-photo flow as SavePicture10105 but over Records10501. Here cnx2 comes from
		/// CConnection and is opened before the loop. When the loop ends, it also stores the device
		/// files that belong to no record.
		/// </summary>
		private void SavePicture10501()
		{
			byte[] imgData;
			string SourceName = "";

			var PhotoFolder = GetPhotoFolder() + @"\";
			var FilePath = PhotoFolder + label7.Text + _DeviceID.ToString("X8");

			#region 存储图片

			if (_DeviceType == 0x10402 ||
				_DeviceType == 0x10401)
			{
				{
					if (ckbSavePhotos.Checked)
					{
						label18.Text = cStr.GetStr(mName, "SavePicture", "Saving photos, please wait...");
						Application.DoEvents();
						progressBar3.Maximum = PicFileCount;
						progressBar3.Value = 0;

						Bitmap png;
						// The lookup connection string comes from CConnection for the application
						// folder, not from cnn.
						var cc = new CConnection(Application.StartupPath);
						SqlConnection cnx2 = new SqlConnection {ConnectionString = cc.GetSqlConnection()};

						try
						{
							cnx2.Open();
							var cmd = new SqlCommand {Connection = cnn};
							try
							{
								for (var i = 0; i < Records10501.Count; i++)
								{
									for (var j = 0; j < Records10501[i].Photos.Count; j++)
									{
										progressBar3.Value = progressBar3.Value + 1;
										cmd.CommandText = "SELECT * FROM Photos WHERE SourceName=@SourceName AND DeviceID=" +
																		_DeviceID + " AND RouteID=" + _RouteID;
										cmd.Parameters.Clear();
										AddTextParameter(cmd, "@SourceName", Records10501[i].Photos[j]);
										var reader1 = cmd.ExecuteReader();
										try
										{
											if (!reader1.Read())
											{
												reader1.Close();
												//Try Save the photos
												imgData = xdd.GetRelatedFile(vdevice, Records10501[i].CardID, Records10501[i].Photos[j]);
												if (imgData != null && imgData.Length > 0)
												{
													SourceName = FilePath + Records10501[i].Photos[j] + ".bmp";
													try
													{
														var ms = new MemoryStream(imgData);
														png = new Bitmap(ms);
														png.RotateFlip(RotateFlipType.Rotate270FlipNone); //Rotate CCW 90
														png.Save(SourceName);
													}
													catch (Exception ex)
													{
														cnx2.Close();
														cnx2.Dispose();
														MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
														return;
													}

													var OriginID = "";
													var cmd2 = new SqlCommand {Connection = cnx2};
													try
													{
														cmd2.CommandText =
															"SELECT OriginID FROM Origin WHERE Time=@Time AND CardID=@CardID AND PatrolMan=@PatrolMan" +
															" AND RouteID=" + _RouteID + " AND MeterID=" + _DeviceID;
														AddTextParameter(cmd2, "@Time", Records10501[i].CheckTime.ToString(UserInfo.DBDateTimeFormat));
														AddTextParameter(cmd2, "@CardID", Records10501[i].CardID);
														AddTextParameter(cmd2, "@PatrolMan", Records10501[i].UserCard);
														var reader3 = cmd2.ExecuteReader();
														try
														{
															if (reader3.Read())
															{
																OriginID = reader3[0].ToString();
															}
														}
														finally
														{
															reader3?.Dispose();
														}
													}
													finally
													{
														cmd2.Dispose();
													}

													if (OriginID.Length > 0)
													{
														cmd.CommandText =
															string.Format(
																"INSERT INTO Photos (OriginID, SpotCard, UserCard, CameraTime, SourceName, FileName, DeviceID, RouteID) " +
																"VALUES (@OriginID, @SpotCard, @UserCard, @CameraTime, @SourceName, @FileName, {0}, {1})", _DeviceID, _RouteID);
														cmd.Parameters.Clear();
														AddTextParameter(cmd, "@OriginID", OriginID);
														AddTextParameter(cmd, "@SpotCard", Records10501[i].CardID);
														AddTextParameter(cmd, "@UserCard", Records10501[i].UserCard);
														AddTextParameter(cmd, "@CameraTime", Records10501[i].CheckTime.ToString(UserInfo.DBDateTimeFormat));
														AddTextParameter(cmd, "@SourceName", Records10501[i].Photos[j]);
														AddTextParameter(cmd, "@FileName", SourceName);
														cmd.ExecuteNonQuery();
													}
												}
											}
										}
										finally
										{
											reader1?.Dispose();
										}

										Application.DoEvents();
									}
								}
							}
							finally
							{
								cmd.Dispose();
							}

							//Find isolated picture files
							List<String> UnRelatedFileList = xdd.GetUnrelatedFiles(vdevice);

							String UserCard = "", pTime = "";
							progressBar3.Maximum = progressBar3.Maximum + UnRelatedFileList.Count;
							label18.Text = cStr.GetStr(mName, "SavePicture", "Saving photos, please wait...");
							Application.DoEvents();
							SqlCommand cmd2222 = new SqlCommand {Connection = cnn};
							try
							{
								for (var i = 0; i < UnRelatedFileList.Count; i++)
								{
									progressBar3.Value = progressBar3.Value + 1;
									// Unlike the record photos, this duplicate check filters by
									// device only, not by route.
									cmd2222.CommandText = "SELECT * FROM Photos WHERE SourceName=@SourceName AND DeviceID=" + _DeviceID;
									cmd2222.Parameters.Clear();
									AddTextParameter(cmd2222, "@SourceName", UnRelatedFileList[i]);
									var reader11 = cmd2222.ExecuteReader();
									try
									{
										if (!reader11.Read())
										{
											reader11.Close();
											//Try Save the photos
											imgData = xdd.GetUnrelatedFile(vdevice, UnRelatedFileList[i]);
											if (imgData != null && imgData.Length > 0)
											{
												// These files go straight into the photo folder,
												// without the label7 and device-ID prefix.
												SourceName = PhotoFolder + UnRelatedFileList[i] + ".bmp";
												//Parse the photos

												UserCard = UnRelatedFileList[i].Substring(0, 8);
												// The file name holds an 8-character user card
												// followed by a 14-digit yyyyMMddHHmmss stamp. The
												// inserts run from the right end leftward so each
												// earlier index stays valid, turning the stamp into
												// yyyy-MM-dd HH:mm:ss. A name shorter than 22
												// characters makes Substring throw, and nothing in
												// this method catches it.
												pTime = UnRelatedFileList[i].Substring(8, 14);
												pTime = pTime.Insert(12, ":");
												pTime = pTime.Insert(10, ":");
												pTime = pTime.Insert(8, " ");
												pTime = pTime.Insert(6, "-");
												pTime = pTime.Insert(4, "-");

												// When parsing fails, dt keeps DateTime.MinValue
												// (year 1). Any year up to 2000 therefore falls back
												// to the current time.
												DateTime.TryParse(pTime, out var dt);
												if (dt.Year <= 2000)
												{
													dt = DateTime.Now;
												}

												try
												{
													var ms = new MemoryStream(imgData);
													var png2 = new Bitmap(ms);
													png2.RotateFlip(RotateFlipType.Rotate270FlipNone); //Rotate CCW 90
													png2.Save(SourceName);
												}
												catch (Exception ex)
												{
													MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
													cnx2.Close();
													cnx2.Dispose();
													return;
												}

												// Rows for these files get OriginID 0 and an empty
												// SpotCard written into the SQL text, because no
												// Origin row exists for them.
												cmd2222.CommandText =
													string.Format(
														"INSERT INTO Photos (OriginID, SpotCard, UserCard, CameraTime, SourceName, FileName, DeviceID, RouteID) " +
														"VALUES ({0}, '{1}', @UserCard, @CameraTime, @SourceName, @FileName, {2}, {3})", 0, "", _DeviceID, _RouteID);
												cmd2222.Parameters.Clear();
												AddTextParameter(cmd2222, "@UserCard", UserCard);
												AddTextParameter(cmd2222, "@CameraTime", dt.ToString(UserInfo.DBDateTimeFormat));
												AddTextParameter(cmd2222, "@SourceName", UnRelatedFileList[i]);
												AddTextParameter(cmd2222, "@FileName", SourceName);
												cmd2222.ExecuteNonQuery();
											}
										}
									}
									finally
									{
										reader11?.Dispose();
									}

									Application.DoEvents();
								}
							}
							finally
							{
								cmd2222.Dispose();
							}
						}
						finally
						{
							cnx2.Dispose();
						}
					}
				}
			}

			#endregion 存储图片
		}

		#region SaveFGsData

		/// <summary>
		/// Opens a connection built from CConnection and then calls GetFirstUnrepeatedRecord10501.
		/// The connection is not passed to that call and is disposed right after it returns.
		/// </summary>
		private void SaveFGsData()
		{
			Application.DoEvents();

			CConnection cc = new CConnection(Application.StartupPath);

			SqlConnection cnx = new SqlConnection {ConnectionString = cc.GetSqlConnection()};
			try
			{
				cnx.Open();
				GetFirstUnrepeatedRecord10501();
			}
			finally
			{
				cnx.Dispose();
			}
		}

		#endregion SaveFGsData

		#region SaveZ62Data

		/// <summary>
		/// Imports Records10105 from the first record that GetFirstUnrepeatedRecord10105 reports as
		/// new. A negative index skips the record import and the record photos, but still handles
		/// files without a record and the clear options.
		/// </summary>
		private void SaveZ62Data()
		{
			Application.DoEvents();

			CConnection cc = new CConnection(Application.StartupPath);

			SqlConnection cnx = new SqlConnection {ConnectionString = cc.GetSqlConnection()};

			// cnx serves GetNewIDx and the photo lookups, and cnx2 carries the Origin and
			// OriginData inserts. cnx is closed at the end and on each early return.
			cnx.Open();
			SqlConnection cnx2 = new SqlConnection {ConnectionString = cc.GetSqlConnection()};

			string sql = "",
					  sSql = "",
					  sD = "";
			string OriginID = "0";
			UInt64 lOriginID = 0;
			String PhotoFile;
			String PhotoFolder;
			byte[] imgData;
			string SourceName = "";

			try
			{
				cnx2.Open();
				// OriginID "0" parses to 0 and is raised to 1. In non-auto mode GetNewIDx replaces
				// it before any insert.
				UInt64.TryParse(OriginID, out lOriginID);
				if (lOriginID == 0) lOriginID++;
				PhotoFolder = GetPhotoFolder() + @"\";
				// On Windows the separator is already a backslash, so this line changes nothing
				// there.
				PhotoFolder = PhotoFolder.Replace('\\', Path.DirectorySeparatorChar);

				var index = GetFirstUnrepeatedRecord10105();
				if (index >= 0)
				{
					#region 常规模式接受数据

					// Without auto mode, OriginIDs are numbered on the client from GetNewIDx and
					// increase by one per record. With auto mode, the
					// database identity assigns them.
					if (UserInfo.IsAutoMode == false)
					{
						// GetNewIDx returns the current maximum plus one. If the highest OriginID
						// is 41, the records from index onward get 42, 43 and so on.
						lOriginID = GetNewIDx(cnx, "Origin", "OriginID"); //获得新巡检编号
						var cmd = new SqlCommand {Connection = cnx2};
						try
						{
							for (var i = index; i < Records10105.Count; i++)
							{
								progressBar3.Value = i + 1;

								try
								{
									sSql = string.Format("INSERT INTO Origin (OriginID, UserID, CardID, PatrolMan, Time, MeterID, RouteID, isAgent) " +
														 "VALUES ({0}, {1}, @CardID, @PatrolMan, @Time, {2}, {3}, {4});", lOriginID, UserInfo.UserID, _DeviceID, _RouteID, Records10105[i].IsAuthorized ? 0 : 1);
									sSql = string.Format(sql + sSql, Records10105[i].CheckTime.ToString(UserInfo.DBDateTimeFormat), Records10105[i].CardID, Records10105[i].UserCard, _DeviceID, _RouteID);
									cmd.CommandText = sSql;
									cmd.Parameters.Clear();
									AddTextParameter(cmd, "@CardID", Records10105[i].CardID);
									AddTextParameter(cmd, "@PatrolMan", Records10105[i].UserCard);
									AddTextParameter(cmd, "@Time", Records10105[i].CheckTime.ToString(UserInfo.DBDateTimeFormat));
									cmd.ExecuteNonQuery();

									// Each exception on the record becomes an OriginData row with
									// ItemID 0 and the exception ID as PatrolData, under the same
									// OriginID.
									for (var j = 0; j < Records10105[i].Exceps.Count; j++)
									{
										sD = string.Format("INSERT INTO OriginData (OriginID, RouteID, ItemID, PatrolData) " +
														   "VALUES ({0},{1},{2}, {3});",
											lOriginID, _RouteID, 0, Records10105[i].Exceps[j].ExceptionID);
										cmd.CommandText = sD;
										cmd.ExecuteNonQuery();
									}

									// The assigned number is kept on the record for later use.
									Records10105[i].OriginID = lOriginID.ToString();
								}
								catch (Exception ex)
								{
									// An insert error closes cnx and returns, and the finally
									// blocks dispose cmd and cnx2. Records inserted before the
									// error stay in the database.
									cnx.Close();
									cnx.Dispose();
									MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
									return;
								}

								// The counter moves on to the next record's OriginID.
								lOriginID++;
								Application.DoEvents();
							}
						}
						finally
						{
							cmd.Dispose();
						}
					}
					else
					{
						var cmd = new SqlCommand {Connection = cnx2};
						try
						{
							// In auto mode each record is sent as one batch. The batch inserts the
							// Origin row without an OriginID, reads the new identity into @id, and
							// inserts the record's OriginData rows with that @id.
							var tran = cnx2.BeginTransaction();
							cmd.Transaction = tran;
							for (var i = index; i < Records10105.Count; i++)
							{
								progressBar3.Value = i + 1;
								var sb = new StringBuilder();
								sb.Append("BEGIN");
								sb.Append(Environment.NewLine);
								sb.Append("declare @id numeric(18,0);");
								sb.Append(Environment.NewLine);

								sSql = string.Format("INSERT INTO Origin (UserID, CardID, PatrolMan, Time, MeterID, RouteID, isAgent) " +
													 "VALUES ({0}, @CardID, @PatrolMan, @Time, {1}, {2}, {3})", UserInfo.UserID, _DeviceID, _RouteID, Records10105[i].IsAuthorized ? 0 : 1);

								sSql = string.Format(sql + sSql, Records10105[i].CheckTime.ToString(UserInfo.DBDateTimeFormat), Records10105[i].CardID, Records10105[i].UserCard, _DeviceID, _RouteID);
								sb.Append(sSql);
								sb.Append(Environment.NewLine);
								sb.Append(";set @id=@@IDENTITY;");
								sb.Append(Environment.NewLine);

								for (var j = 0; j < Records10105[i].Exceps.Count; j++)
								{
									sD = string.Format("INSERT INTO OriginData (OriginID, RouteID, ItemID, PatrolData) VALUES (@id,{0},{1}, {2});",
										_RouteID, 0, Records10105[i].Exceps[j].ExceptionID);
									sb.Append(sD);
									sb.Append(Environment.NewLine);
								}

								sb.Append(" END;");

								cmd.CommandText = sb.ToString();
								cmd.Parameters.Clear();
								AddTextParameter(cmd, "@CardID", Records10105[i].CardID);
								AddTextParameter(cmd, "@PatrolMan", Records10105[i].UserCard);
								AddTextParameter(cmd, "@Time", Records10105[i].CheckTime.ToString(UserInfo.DBDateTimeFormat));
								cmd.ExecuteNonQuery();

								// && binds tighter than ||, so a commit happens at every positive
								// multiple of 500 and at the last record. With index 0 and 1200
								// records, commits follow i = 500, 1000 and 1199, so the first
								// batch holds 501 records.
								if (i > 0 && i % 500 == 0 || i == Records10105.Count - 1)
								{
									tran.Commit();
									// A new transaction is opened after every commit. The one
									// opened after the last record holds no work and is disposed
									// below.
									tran = cnx2.BeginTransaction();
									cmd.Transaction = tran;
								}

								Application.DoEvents();
							}
							tran.Dispose();
						}
						finally
						{
							cmd.Dispose();
						}
					}

					#endregion 常规模式接受数据

					#region 存储图片

					// Same flow as SavePicture10105, except that the Origin lookup runs on cnx and
					// finds the rows cnx2 has just written and committed.
					PhotoFile = PhotoFolder + label7.Text + _DeviceID.ToString("X8");

					//存储采集设备拍摄的照片
					if (_DeviceType == 0x10402 ||
						_DeviceType == 0x10401)
					{
						if (ckbSavePhotos.Checked)
						{
							label18.Text = cStr.GetStr(mName, "SavePicture", "Saving photos, please wait...");
							Application.DoEvents();
							progressBar3.Maximum = PicFileCount;
							progressBar3.Value = 0;

							Bitmap png;
							var cmd = new SqlCommand {Connection = cnn};
							try
							{
								for (var i = 0; i < Records10105.Count; i++)
								{
									for (var j = 0; j < Records10105[i].Photos.Count; j++)
									{
										progressBar3.Value = progressBar3.Value + 1;
										cmd.CommandText = "SELECT * FROM Photos WHERE SourceName=@SourceName AND DeviceID=" +
																		_DeviceID + " AND RouteID=" + _RouteID;
										cmd.Parameters.Clear();
										AddTextParameter(cmd, "@SourceName", Records10105[i].Photos[j]);
										var reader1 = cmd.ExecuteReader();
										try
										{
											if (!reader1.Read())
											{
												reader1.Close();
												//Try Save the photos
												imgData = xdd.GetRelatedFile(vdevice, Records10105[i].CardID, Records10105[i].Photos[j]);
												if (imgData != null && imgData.Length > 0)
												{
													SourceName = PhotoFile + Records10105[i].Photos[j] + ".bmp";
													try
													{
														var ms = new MemoryStream(imgData);
														png = new Bitmap(ms);
														png.RotateFlip(RotateFlipType.Rotate270FlipNone); //Rotate CCW 90
														png.Save(SourceName);
													}
													catch (Exception ex)
													{
														cnx.Close();
														cnx.Dispose();
														MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
														return;
													}

													var PhotoOriginID = "";
													var cmd2 = new SqlCommand {Connection = cnx};
													try
													{
														cmd2.CommandText =
															"SELECT OriginID FROM Origin WHERE Time=@Time AND CardID=@CardID AND PatrolMan=@PatrolMan" +
															" AND RouteID=" + _RouteID + " AND MeterID=" + _DeviceID;
														AddTextParameter(cmd2, "@Time", Records10105[i].CheckTime.ToString(UserInfo.DBDateTimeFormat));
														AddTextParameter(cmd2, "@CardID", Records10105[i].CardID);
														AddTextParameter(cmd2, "@PatrolMan", Records10105[i].UserCard);
														var reader3 = cmd2.ExecuteReader();
														try
														{
															if (reader3.Read())
															{
																PhotoOriginID = reader3[0].ToString();
															}
														}
														finally
														{
															reader3?.Dispose();
														}
													}
													finally
													{
														cmd2.Dispose();
													}
													if (PhotoOriginID.Length > 0)
													{
														cmd.CommandText =
															string.Format(
																"INSERT INTO Photos (OriginID, SpotCard, UserCard, CameraTime, SourceName, FileName, DeviceID, RouteID) " +
																"VALUES (@OriginID, @SpotCard, @UserCard, @CameraTime, @SourceName, @FileName, {0}, {1})", _DeviceID, _RouteID);
														cmd.Parameters.Clear();
														AddTextParameter(cmd, "@OriginID", PhotoOriginID);
														AddTextParameter(cmd, "@SpotCard", Records10105[i].CardID);
														AddTextParameter(cmd, "@UserCard", Records10105[i].UserCard);
														AddTextParameter(cmd, "@CameraTime", Records10105[i].CheckTime.ToString(UserInfo.DBDateTimeFormat));
														AddTextParameter(cmd, "@SourceName", Records10105[i].Photos[j]);
														AddTextParameter(cmd, "@FileName", SourceName);
														cmd.ExecuteNonQuery();
													}
												}
											}
										}
										finally
										{
											reader1?.Dispose();
										}

										Application.DoEvents();
									}
								}
							}
							finally
							{
								cmd.Dispose();
							}
						}
					}

					#endregion 存储图片
				}

				#region 删除记录和照片

				// The steps below, including the clear options, run only when the device type
				// matches and the save-photos box is ticked.
				if (_DeviceType == 0x10402 ||
					_DeviceType == 0x10401)
				{
					if (ckbSavePhotos.Checked)
					{
						//Find isolated picture files
						List<String> UnRelatedFileList = xdd.GetUnrelatedFiles(vdevice);

						String UserCard = "", pTime = "";
						progressBar3.Maximum = progressBar3.Maximum + UnRelatedFileList.Count;
						label18.Text = cStr.GetStr(mName, "SavePicture", "Saving photos, please wait...");
						Application.DoEvents();
						SqlCommand cmd = new SqlCommand {Connection = cnn};
						try
						{
							for (var i = 0; i < UnRelatedFileList.Count; i++)
							{
								progressBar3.Value = progressBar3.Value + 1;
								// As in SavePicture10501, files without a record are checked by
								// device only.
								cmd.CommandText = "SELECT * FROM Photos WHERE SourceName=@SourceName AND DeviceID=" + _DeviceID;
								cmd.Parameters.Clear();
								AddTextParameter(cmd, "@SourceName", UnRelatedFileList[i]);
								var reader1 = cmd.ExecuteReader();
								try
								{
									if (!reader1.Read())
									{
										reader1.Close();
										//Try Save the photos
										imgData = xdd.GetUnrelatedFile(vdevice, UnRelatedFileList[i]);
										if (imgData != null && imgData.Length > 0)
										{
											SourceName = PhotoFolder + UnRelatedFileList[i] + ".bmp";
											//Parse the photos

											UserCard = UnRelatedFileList[i].Substring(0, 8);
											// Same 8-character user card and 14-digit stamp layout
											// as in SavePicture10501, with the same fallback to
											// the current time.
											pTime = UnRelatedFileList[i].Substring(8, 14);
											pTime = pTime.Insert(12, ":");
											pTime = pTime.Insert(10, ":");
											pTime = pTime.Insert(8, " ");
											pTime = pTime.Insert(6, "-");
											pTime = pTime.Insert(4, "-");

											DateTime.TryParse(pTime, out var dt);
											if (dt.Year <= 2000)
											{
												dt = DateTime.Now;
											}

											try
											{
												var ms = new MemoryStream(imgData);
												var png2 = new Bitmap(ms);
												png2.RotateFlip(RotateFlipType.Rotate270FlipNone); //Rotate CCW 90
												png2.Save(SourceName);
											}
											catch (Exception ex)
											{
												MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
												cnx.Close();
												cnx.Dispose();
												return;
											}

											// Saved with OriginID 0 and an empty SpotCard, as no
											// Origin row exists for these files.
											cmd.CommandText =
												string.Format(
													"INSERT INTO Photos (OriginID, SpotCard, UserCard, CameraTime, SourceName, FileName, DeviceID, RouteID) " +
													"VALUES ({0}, '{1}', @UserCard, @CameraTime, @SourceName, @FileName, {2}, {3})", 0, "", _DeviceID, _RouteID);
											cmd.Parameters.Clear();
											AddTextParameter(cmd, "@UserCard", UserCard);
											AddTextParameter(cmd, "@CameraTime", dt.ToString(UserInfo.DBDateTimeFormat));
											AddTextParameter(cmd, "@SourceName", UnRelatedFileList[i]);
											AddTextParameter(cmd, "@FileName", SourceName);
											cmd.ExecuteNonQuery();
										}
									}
								}
								finally
								{
									reader1?.Dispose();
								}
								Application.DoEvents();
							}
						}
						finally
						{
							cmd.Dispose();
						}

						#region 删除照片

						if (_DeviceType == 0x10402 ||
							_DeviceType == 0x10401)
						{
							if (cbkClearPhoto.Checked)
							{
								label18.Text = cStr.GetStr(mName, "DelPicture", "Deleting photos, please wait...");
								Application.DoEvents();
								try
								{
									Cursor = Cursors.WaitCursor;
									// Device photos are cleared only after every file without a
									// record has been handled above.
									xdd.ClearPictures(vdevice);
									Cursor = Cursors.Default;
								}
								catch (Exception ex)
								{
									MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
								}
							}
						}

						#endregion 删除照片

						#region 删除所有记录

						if (cbkClearData.Checked)
						{
							label18.Text = cStr.GetStr(mName, "DelData", "Deleting records, please wait...");
							Application.DoEvents();
							try
							{
								// ClearData returns the command bytes, and WritePort takes its
								// timeout choice from xdd.lastCmd.
								byte[] buf = xdd.ClearData(_DeviceID);
								WritePort(buf, xdd.lastCmd);
							}
							catch (Exception ex)
							{
								MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
							}
						}

						#endregion 删除所有记录
					}
				}

				#endregion 删除记录和照片
			}
			finally
			{
				cnx2.Dispose();
			}

			// cnx is closed only here and on the early returns. An exception that escapes the try
			// above leaves it open.
			cnx.Close();
			cnx.Dispose();
		}

		#endregion SaveZ62Data

		#region Serial Comm

		/// <summary>
		/// The Device Returns
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void tLoop_Tick(object sender, EventArgs e)
		{
			try
			{
				// Reads up to 2152 bytes per tick.
				var buffer = new byte[2024 + 128];
				var buffSize = vdevice.Read(buffer);

				if (buffSize > 0)
				{
					// Bytes are appended only while buffIndex is below 4095, so once the 4096-byte
					// DataBuff reaches index 4095 any further bytes are dropped until a package
					// resets it.
					for (var i = 0; i < buffSize && buffIndex < 4095; i++)
					{
						DataBuff[buffIndex++] = buffer[i];
					}

					if (IsPackage(out byte[] package))
					{
						// A complete package clears the buffer, the timeout timer, the retry count
						// and the busy state before DoResponse runs. That way a reply handler that
						// sends the next command starts from a clean state.
						buffIndex = 0;
						DataBuff = new byte[4096];
						tOut.Enabled = false;
						iRetryCount = 0;
						tBusy.IsEnabled = false;
						isBusy = false;
						DoResponse(package);
					}
				}
			}
			catch (Exception ex)
			{
				// Any error stops polling and clears isReading, so no more replies are read until
				// WritePort turns the timer back on.
				tLoop.IsEnabled = false;
				isReading = false;
				MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Writes data to the device
		/// </summary>
		/// <param name="bt"></param>
		/// <param name="cmd"></param>
		private void WritePort(byte[] bt, XDevice.XCMD cmd)
		{
			// The bytes are copied, so the caller's array is not the one handed to vdevice.
			var data = new byte[bt.Length];
			bt.CopyTo(data, 0);

			vdevice.Write(data);

			if (tLoop.IsEnabled == false)
				tLoop.IsEnabled = true;

			isReading = false;
			// Turning tBusy off and then on restarts its interval, so the busy period counts from
			// this write.
			tBusy.IsEnabled = false;
			tBusy.IsEnabled = true;
			isBusy = true;
			// The clear and fingerprint commands get a 10000 timeout and all other commands 1000,
			// passed to STimeOut.
			switch (cmd)
			{
				case XDevice.XCMD.cmdClear:
				case XDevice.XCMD.cmdClearFingerprint:
				case XDevice.XCMD.cmdClearCrashRecord:
				case XDevice.XCMD.cmdGetFingerprintData:
				case XDevice.XCMD.cmdGetFingerprintList:
					STimeOut(10000); //10s
					break;

				default:
					STimeOut(1000);
					break;
			}
		}

		/// <summary>
		/// Needs more than 2055 bytes, that is at least 2056. It copies the 2048 bytes that start
		/// at offset 8, which end exactly at index 2055. Shorter input gives an empty array and
		/// false.
		/// </summary>
		private bool GenFingerData(byte[] data, out byte[] FingerData)
		{
			if (data.Length > 2048 + 7)
			{
				FingerData = new byte[2048];
				Array.Copy(data, 8, FingerData, 0, 2048);
				return true;
			}
			FingerData = new byte[0];
			return false;
		}

		/// <summary>
		/// Updates the row for this FingerListID and MeterID if one exists, and inserts one if not.
		/// The template is bound as a binary parameter sized to the data length.
		/// </summary>
		private void SaveFingerData(byte[] data , int FingerID, uint DeviceID)
		{
			//Save the finger data
			var cmd = new SqlCommand();
			cmd.Connection = cnn;
			try
			{
				cmd.CommandText = "SELECT 1 FROM FingerData WHERE FingerListID=" +
								  FingerID + " AND MeterID=" + DeviceID;
				SqlDataReader reader = cmd.ExecuteReader();
				try
				{
					if (reader.Read())
					{
						reader.Close();
						cmd.CommandText = "UPDATE FingerData Set FingerData=@p WHERE MeterID=" + DeviceID + " AND FingerListID=" + FingerID;
						cmd.Parameters.Clear();
						cmd.Parameters.Add(new SqlParameter
						{
							DbType = DbType.Binary,
							Size = data.Length,
							ParameterName = "@p",
							Value = data
						});
						cmd.CommandType = CommandType.Text;
					}
					else
					{
						reader.Close();
						GetNewID("FingerData", "FingerDataID");
						// FingerHexID is the finger ID as eight upper-case hex digits. For
						// example, 26 becomes 0000001A.
						cmd.CommandText = string.Format("INSERT INTO FingerData(MeterID, FingerListID, FingerData, FingerHexID)" +
													" VALUES ({0}, {1},  @p, '{2}')",
							DeviceID, FingerID, FingerID.ToString("X8"));
						cmd.Parameters.Clear();
						cmd.Parameters.Add(new SqlParameter
						{
							DbType = DbType.Binary,
							Size = data.Length,
							ParameterName = "@p",
							Value = data
						});
						cmd.CommandType = CommandType.Text;
					}
					cmd.ExecuteNonQuery();
				}
				finally
				{
					reader?.Dispose();
				}
			}
			finally
			{
				cmd.Dispose();
			}
		}

		/// <summary>
		/// Returns MAX(Field) + 1 read on the given connection, with names wrapped in brackets.
		/// </summary>
		private UInt64 GetNewIDx(SqlConnection cnx, String Table, String Field)
		{
			String s = "0";
			SqlCommand cmd = new SqlCommand();
			cmd.Connection = cnx;
			try
			{
				cmd.CommandText = "SELECT MAX([" + Field + "]) FROM [" + Table + "]";
				SqlDataReader reader = cmd.ExecuteReader();
				try
				{
					if (reader.Read())
					{
						s = reader[0].ToString();
					}
				}
				finally
				{
					reader?.Dispose();
				}
			}
			finally
			{
				cmd.Dispose();
			}

			// On an empty table MAX returns NULL and its ToString is empty, so s becomes "0" and
			// the method returns 1.
			if (s.Length == 0) s = "0";

			UInt64 n = System.Convert.ToUInt64(s);
			return n + 1;
		}

		#endregion Serial Comm
	}
}
