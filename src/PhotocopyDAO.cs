/*
 * Stores and loads Photocopy rows attached to an owning object identified by ObjectType and
 * Object_Id. Reads through GetByObjectTypeAndId fill missing Image bytes from the SMEV file
 * transfer helper when a Path is set. SaveImages brings the owner's rows in line with a given list
 * and moves image binaries to storage through TryToSendImage before adding them. SaveImages and
 * the delete methods commit straight away on the shared unit of work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class PhotocopyDAO : AbstractDAO<Photocopy>, IPhotocopyDAO
    {
        public PhotocopyDAO(UnitOfWorkBase context)
            : base(context)
        {
        }

        public bool HasImages(long object_Id, string objectType)
        {
            return DbSet.Any(x => x.Object_Id == object_Id && x.ObjectType == objectType);
        }

        public bool Exists(long photocopyId)
        {
            return DbSet.Where(x => x.Id == photocopyId).Count() > 0;
        }

        public bool FullExists(long photocopyId, int number)
        {
            return DbSet.Where(x => x.Id == photocopyId && x.Number == number).Count() > 0;
        }

        public bool ExistsValue(string objectType, long object_Id)
        {
            return DbSet.Where(x => x.ObjectType == objectType && x.Object_Id == object_Id).Count() > 0;
        }

        public Photocopy LoadPhotocopyById(long id)
        {
            // The row is loaded once only to read its owner fields, then loaded again through
            // GetByObjectTypeAndId so its Image gets filled from storage.
            var item = GetById(id);
            // 1. Проверка корректности Photocopy
            if (!item.Object_Id.HasValue || string.IsNullOrWhiteSpace(item.ObjectType))
            {
                throw new ApplicationException(string.Format("Некорректный объект Photocopy с Id {0}. Пустой Object_Id или ObjectType!", id));
            }
            // 2. Поиск Photocopy
            var photocopy = GetByObjectTypeAndId(item.ObjectType, item.Object_Id.Value)
                                .Where(x => x.Id == id).FirstOrDefault();
            if (photocopy == null)
                throw new ApplicationException(string.Format("Не найден файл Photocopy с Id {0}!", id));
            return photocopy;
        }

        public List<Photocopy> GetByObjectTypeAndId(string objectType, long object_Id, long? photocopyId = null)
        {
            // When photocopyId is null the Id test compares x.Id with itself, so every row of the
            // owner matches; otherwise only that id can match.
            var photocopies = DbSet.Where(x => x.Id == (photocopyId == null ? x.Id : photocopyId) && x.ObjectType == objectType && x.Object_Id == object_Id)
                .ToList();
            FillPhotocopyImages(photocopies);
            return photocopies;
        }

        private static void FillPhotocopyImages(List<Photocopy> photocopies)
        {
            SMEVFileTransferHelper sMEVFileTransfer = new SMEVFileTransferHelper();
            // СМЭВ включен
            if (Current.DbInspectorateCode == 0 && sMEVFileTransfer.IsServiceConfigurated())
            {
                List<string> errors = new List<string>();
                // Only photocopies with no Image and a non-blank Path are fetched. The others are
                // left as they are.
                foreach (Photocopy p in photocopies.Where(p => p.Image == null))
                {
                    if (!string.IsNullOrWhiteSpace(p.Path))
                    {
                        using (MemoryStream memory = new MemoryStream())
                        {
                            string error;
                            Stream photoFile = sMEVFileTransfer.GetFile(p.Path, EnumFileModelType.DirectoryStorege, out error);
                            if (photoFile != null)
                            {
                                photoFile.CopyTo(memory);
                                p.Image = memory.ToArray();
                            }
                            else
                            {
                                p.Image = null;
                                errors.Add(error);
                            }
                        }
                    }
                }
                // Failures are collected so that every file is tried first. Images already loaded
                // stay set on their objects, but the caller still gets one exception listing each
                // error on its own line, worded for one file or several.
                if(errors.Count > 0)
                {
                    string errorMessage = "";
                    foreach(string error in errors)
                    {
                        errorMessage += Environment.NewLine  + error;
                    }
                    string comma = errors.Count > 1 ? "несколько файлов" : "файл";
                    errorMessage = string.Format("Не удалось загрузить {0}:{1}", comma, errorMessage);
                    throw new Exception(errorMessage);
                }
            }
        }

        public int GetMaxNumber(string objectType, long object_Id)
        {
            // Max over the nullable Number gives null when the owner has no rows, so 0 is returned
            // then.
            var count = DbSet.Where(o => o.ObjectType == objectType && o.Object_Id == object_Id).Max(o => o.Number);
            if (count.HasValue)
                return count.Value;
            return 0;
        }

        public void SaveImages(List<Photocopy> images, string objectType, long object_Id, bool isFromService = false)
        {
            // First pass: any stored row of this owner whose Id is missing from images is removed.
            foreach (var i in DbSet.Where(x => x.ObjectType == objectType && x.Object_Id == object_Id).ToList())
            {
                if (images.FindAll(x => x.Id == i.Id).Count == 0)
                {
                    DbSet.Remove(i);
                }
            }

            foreach (var p in images)
            {
                // Every image must have a Number, or Value throws. A row whose Id and Number both
                // already match is left untouched. If the Id exists with another Number, the
                // stored row is removed and p is added in its place. An unknown Id is simply
                // added.
                if (!FullExists(p.Id, p.Number.Value))
                {
                    if (!Exists(p.Id))
                    {
                        tryToEraseImageBinary(p, isFromService);
                        DbSet.Add(p);
                    }
                    else
                    {
                        var dbPhotocopy = DbSet.Where(x => x.Id == p.Id).Single();
                        DbSet.Remove(dbPhotocopy);

                        tryToEraseImageBinary(p, isFromService);
                        DbSet.Add(p);
                    }
                }
            }

            // One SaveChanges commits all removals and additions together.
            _unitOfWork.SaveChanges();
        }

        public void DeleteObjectImages(string objectType, long object_Id)
        {
            foreach (var i in DbSet.Where(x => x.ObjectType == objectType && x.Object_Id == object_Id).ToList())
                DbSet.Remove(i);
            _unitOfWork.SaveChanges();
        }

        public void DeleteImagesToDelete(List<Photocopy> images)
        {
            // Ids not found in the database are skipped. The tracked row is removed, not the
            // passed instance.
            foreach (var p in images)
            {
                if (Exists(p.Id))
                {
                    var dbPhotocopy = DbSet.Where(x => x.Id == p.Id).Single();
                    DbSet.Remove(dbPhotocopy);
                }
            }

            _unitOfWork.SaveChanges();
        }

        public void tryToEraseImageBinary(Photocopy p, bool isFromService)
        {
            // Without a Path the image is sent first, and Image is cleared only if the send set a
            // Path. When Path is already set, the binary is dropped and only the Path is kept.
            if (string.IsNullOrWhiteSpace(p.Path))
            {
                string error;
                TryToSendImage(p, out error, isFromService);
                if (!string.IsNullOrWhiteSpace(p.Path))
                {
                    p.Image = null;
                }
            }
            else
            {
                p.Image = null;
            }
        }

        public static bool TryToSendImage(Photocopy p, out string error, bool isFromService = false, UnitOfWorkBase unitOfWork = null)
        {
            string path = "";
            error = null;
            SMEVFileTransferHelper sMEVFileTransfer = new SMEVFileTransferHelper();
            // СМЭВ включен
            if ((Current.DbInspectorateCode == 0) || isFromService)
            {
                if (sMEVFileTransfer.IsServiceConfigurated() || isFromService)
                {
                    path = sMEVFileTransfer.SendFile(p.Image, p.ObjectType, p.Type, unitOfWork, EnumFileModelType.DirectoryStorege, out error);
                    // A blank path from SendFile is turned into an ApplicationException carrying
                    // the helper's error text, so no failed send returns normally.
                    if (string.IsNullOrWhiteSpace(path))
                        throw new ApplicationException("Ошибка при сохранении фотокопии: " + Environment.NewLine + error);
                    p.Path = path;
                    return true;
                }
                // Returns true with only an error message, leaving Image on the object. The caller
                // can tell this case apart only by error, since every path returns true.
                error = "СМЕВ сервис не настроен или не доступен, фотокопия сохранилась в базе.";
                return true;
            }
            return true;
        }

        public List<Photocopy> GetByObjectIdAndType(long object_Id, string[] objectTypes)
        {
            // Matches any of the given types for one owner. Unlike GetByObjectTypeAndId, it does
            // not fill images from storage.
            return DbSet.Where(x => x.Object_Id == object_Id && objectTypes.Any(y => y == x.ObjectType))
                .ToList(); 
        }

        public int GetCountByObjectTypeAndId(string objectType, long object_Id)
        {
            var count = DbSet.Where(x => x.ObjectType == objectType && x.Object_Id == object_Id).Count();
            return count;
        }
    }
}
